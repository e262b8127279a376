using UnityEngine;

/// <summary>
/// Exit button script. If inside a game, it forfeits. If inside of a menu, it quits the game.
/// </summary>

[RequireComponent(typeof(UIButton))]
public class ExitButton : MonoBehaviour
{
	void OnClick ()
	{
		// Menus quit the application after leaving fullscreen; inside a match the button forfeits
		// instead.
		if (GameManager.isMenu)
		{
			Screen.fullScreen = false;
			Application.Quit();
		}
		else
		{
			GameManager.Forfeit();
		}
	}
}
