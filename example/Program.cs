// The start: does Unity's part and no more. It builds the object the main scene holds, sets the GPU name
// the device would report, runs frames until each load is done and prints each level that loads, then
// calls the menu buttons' methods.
using UnityEngine;

public static class Program
{
	private const float FrameSeconds = 1.0f / 30.0f;

	public static int Main(string[] args)
	{
		StandIn.GraphicsDeviceName = args.Length > 0 ? args[0] : "";

		GameObject root = new GameObject("Game");
		root.tag = "Game";
		GameObject loaderObject = new GameObject("DoNotDestroy");
		loaderObject.SetActive(false);
		loaderObject.transform.parent = root.transform;
		root.AddComponent<Game>().mLevelLoader = loaderObject.AddComponent<LevelLoader>();

		RunUntilLoaded();
		if (StandIn.LoadedLevels.Count == 0)
		{
			System.Console.WriteLine("No level loaded.");
			return 0;
		}
		Game.Instance.MainMenu();
		RunUntilLoaded();
		Game.Instance.Race("Track01");
		RunUntilLoaded();
		Game.Instance.AttractMode();
		RunUntilLoaded();
		return 0;
	}

	// Runs frames until no load is pending and the loading screen is hidden again, printing each loaded level.
	private static void RunUntilLoaded()
	{
		int printed = StandIn.LoadedLevels.Count;
		for (int frame = 0; frame < 600; ++frame)
		{
			StandIn.Frame(FrameSeconds);
			for (; printed < StandIn.LoadedLevels.Count; ++printed)
				System.Console.WriteLine("Loaded level: " + StandIn.LoadedLevels[printed]);
			if (frame > 1 && !Application.isLoadingLevel && !Game.Instance.mLevelLoader.gameObject.activeSelf) return;
		}
	}
}
