/*
 * Sends the game to the main menu if a Game instance exists; otherwise it does nothing.
 */
using UnityEngine;

public class SplashScreenManager : MonoBehaviour
{
	public void LaunchMainMenu()
	{
		if( Game.Instance )
		{
			Game.Instance.MainMenu();
		}
	}
}
