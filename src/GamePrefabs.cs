using UnityEngine;

/// <summary>
/// Scene singleton holding the prefabs and sounds the game creates and plays.
/// </summary>

public class GamePrefabs : MonoBehaviour
{
	/// <summary>
	/// Instance in the loaded level, if any.
	/// </summary>

	static public GamePrefabs instance;

	public GameObject arrow;
	public GameObject starHUD;
	public GameObject shipEmitter;
	public GameObject takeoverParticles;
	public GameObject abilityParticles;
	public GameObject pingParticles;

	public AudioClip redirectSound;
	public AudioClip defendSound;
	public AudioClip captureSound;
	public AudioClip lostSound;
	public AudioClip pingSound;
	public AudioClip abilitySound;
	public AudioClip notifySound;
	public AudioClip transitionSound;
	public AudioClip gameOver;

	void Awake () { instance = this; }
	void OnDestroy () { if (instance == this) instance = null; }
}
