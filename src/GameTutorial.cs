using UnityEngine;
using System.Collections;

/// <summary>
/// Game tutorial script. Shows tooltips with various bits of advice to the player as the game progresses.
/// </summary>

public class GameTutorial : MonoBehaviour
{
	/// <summary>
	/// Stage of the tutorial state machine. Each case advances it by one, and any value past 7 ends
	/// the tutorial.
	/// </summary>
	int mStage = 0;
	Color mColor = new Color(0.5f, 0.5f, 0.5f);
	StarSystem mSys;
	/// <summary>
	/// Lets Update hide the stage 3 tooltip only once, so a tooltip shown later is not hidden as
	/// well.
	/// </summary>
	bool mCanHideTooltip = true;

	/// <summary>
	/// Hotseat games don't get a tutorial. Otherwise begin the tutorial coroutine.
	/// </summary>

	void Start ()
	{
		// Hotseat games don't get a tutorial
		if (GameManager.gameType == GameManager.GameType.Hotseat)
		{
			// Only this component is removed, so the game object it sits on stays.
			Destroy(this);
			return;
		}
		StartCoroutine(OnTutorial());
	}

	/// <summary>
	/// Tutorial state machine will ensure that tooltips are shown one after the other.
	/// </summary>

	IEnumerator OnTutorial ()
	{
		bool keepGoing = true;

		while (keepGoing)
		{
			switch (mStage)
			{
				case 0:
				if (GameFaction.playerControlled != null)
				{
					// The tutorial runs only in single-player games. Multiplayer and hotseat stop
					// here before any tooltip shows.
					if (GameManager.gameType == GameManager.GameType.Multiplayer || GameManager.gameType == GameManager.GameType.Hotseat)
					{
						keepGoing = false;
						break;
					}

					// The key defaults to 1, so a new install sees the tutorial. Stage 7 writes 0
					// once the tutorial is complete.
					if (PlayerPrefs.GetInt("Tutorial", 1) == 0)
					{
						keepGoing = false;
						break;
					}

					// Find out what is the player's home system
					mSys = StarSystem.Find(GameFaction.playerControlled);

					// Hide the status notification
					UIStatus.Hide();

					// Show the first tooltip
					UIGameTooltip.Show(mSys.position, "Tutorial", Localization.Get("Tutorial 1"), mColor);

					// Wait a few secs before continuing
					++mStage;
					// The stage is advanced before yielding, so when the coroutine resumes it goes
					// straight to the next case.
					yield return new WaitForSeconds(1f);
				}
				break;

			case 1:
				// Without a route from the home system, no link can be pointed at, so the tutorial
				// ends.
				if (mSys != null && mSys.routes.size > 0)
				{
					// Take the first route
					StarSystem remote = mSys.routes[0].GetRemoteSystem(mSys);
					Vector3 center = Vector3.Lerp(mSys.position, remote.position, 0.5f);

					// Show the next tooltip just past the first link
					UIGameTooltip.Show(center, "Tutorial", Localization.Get("Tutorial 2"), mColor);
					++mStage;
				}
				else keepGoing = false;
				break;
				
			case 2:
				if (mSys != null && mSys.routes.size > 0)
				{
					if (!UIGameTooltip.isShown)
					{
						yield return new WaitForSeconds(1f);

						// The tooltip pointing at the remote system is skipped if the player
						// already set a route during the wait. Either way the stage advances.
						if (mSys.owner.route == null)
						{
							// Take the first route
							StarSystem remote = mSys.routes[0].GetRemoteSystem(mSys);

							// Show the next tooltip right after the tooltip hid off screen
							UIGameTooltip.Show(remote.position, "Tutorial", Localization.Get("Tutorial 3"), mColor);
						}
						++mStage;
					}
				}
				else keepGoing = false;
				break;

			case 3:
				if (!UIGameTooltip.isShown)
				{
					// Wait for the player to do something about his starting hoard of ships
					for (int i = 0; i < StarSystem.list.size; ++i)
					{
						StarSystem sys = StarSystem.list[i];
						// Only systems the player does not own count. The stage moves on once more
						// than 4 of the player's ships reach one of them.
						if (sys.owner != null && sys.owner.faction == GameFaction.playerControlled) continue;

						StarSystem.Fleet player = sys.GetFleet(GameFaction.playerControlled);

						if (player.size > 4)
						{
							UIGameTooltip.Show(sys.position, "Tutorial", Localization.Get("Tutorial 4"), mColor);
							++mStage;
							break;
						}
					}
				}
				break;

			case 4:
				if (!UIGameTooltip.isShown)
				{
					yield return new WaitForSeconds(5f);
					UIStatus.Show(Localization.Get("Tutorial 5"), mColor, false, false);
					++mStage;
				}
				break;
				 
			case 5:
				// Wait for the player to attack
				for (int i = 0; i < StarSystem.list.size; ++i)
				{
					StarSystem sys = StarSystem.list[i];
					StarSystem.Fleet player = sys.GetFleet(GameFaction.playerControlled);
            
					// Any system where player and enemy ships are present at once counts as an
					// attack.
					if (player.size > 0 && player.enemySize > 0)
					{
						UIGameTooltip.Show(sys.position, "Tutorial", Localization.Get("Tutorial 6"), mColor);
						++mStage;
						yield return new WaitForSeconds(1f);
						break;
					}
				}
				break;

			case 6:
				for (int i = 0; i < StarSystem.list.size; ++i)
				{
					StarSystem sys = StarSystem.list[i];
					// Here the player's own systems are checked for enemy presence, which means
					// the player is being attacked.
					if (sys.ownerID != GameFaction.playerControlled.uid) continue;

					StarSystem.Fleet player = sys.GetFleet(GameFaction.playerControlled);

					if (player.enemySize > 0)
					{
						UIGameTooltip.Show(sys.position, "Tutorial", Localization.Get("Tutorial 7"), mColor);
						++mStage;
						yield return new WaitForSeconds(10f);
						break;
					}
				}
				break;

			case 7:
				for (int i = 0; i < StarSystem.list.size; ++i)
				{
					StarSystem sys = StarSystem.list[i];
					if (sys.ownerID != GameFaction.playerControlled.uid) continue;

					UIGameTooltip.Show(sys.position, "Tutorial", Localization.Get("Tutorial 8"), mColor);
					// Written here so the tutorial does not start again next game.
					PlayerPrefs.SetInt("Tutorial", 0);
					keepGoing = false;
					break;
				}
				break;

				default:
				keepGoing = false;
				break;
			}

			if (!keepGoing) break;
			// Conditions are polled ten times a second instead of every frame.
			yield return new WaitForSeconds(0.1f);
		}

		Destroy(this);
	}

	/// <summary>
	/// Tutorial controller -- hide the tooltip if the player has just set an arrow.
	/// </summary>

	void Update ()
	{
		// Stage 3 waits for the player to set a route. As soon as any owned system has one, the
		// "set an arrow" tooltip is dismissed.
		if (mStage == 3 && mCanHideTooltip)
		{
			for (int i = 0; i < StarSystem.list.size; ++i)
			{
				StarSystem sys = StarSystem.list[i];

				if (sys.ownerID == GameFaction.playerControlled.uid)
				{
					if (sys.owner.route != null)
					{
						mCanHideTooltip = false;
						UIGameTooltip.Hide();
						break;
					}
				}
			}
		}
	}
}
