using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine and builds its objects as a scene would hold them.
public abstract class TestBase
{
	protected const float FrameSeconds = 0.1f;

	protected TestBase()
	{
		StandIn.Reset();
	}

	protected static void Frames(int count, float seconds = FrameSeconds)
	{
		for (int i = 0; i < count; ++i) StandIn.Frame(seconds);
	}

	protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected.ToString() + " but got (" + actual.x + ", " + actual.y + ", " + actual.z + ")");
	}

	protected static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// The main scene's Game object: Options, Game and an inactive LevelLoader child named "DoNotDestroy".
	protected static Game BuildGame(string gpu = "Adreno (TM) 540")
	{
		StandIn.GraphicsDeviceName = gpu;
		var root = new GameObject("Game");
		root.tag = "Game";
		var loaderObject = new GameObject("DoNotDestroy");
		loaderObject.SetActive(false);
		loaderObject.transform.parent = root.transform;
		Game game = root.AddComponent<Game>();
		game.mLevelLoader = loaderObject.AddComponent<LevelLoader>();
		return game;
	}

	protected static void RunUntilLoaded()
	{
		for (int i = 0; i < 100 && (i < 2 || Application.isLoadingLevel); ++i) StandIn.Frame(FrameSeconds);
		StandIn.Frame(FrameSeconds);
	}
}
