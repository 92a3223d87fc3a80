/*
 * Checks debug and menu helpers by stepping frames. The cases cover the FPS counter's text and
 * colour, a key-driven debug camera, and GUI toggles for camera effects. They also check
 * curve-driven movement, rotation, UI selection and centring, an animation offset, and seeded
 * random generators.
 */
using UnityEngine;
using Xunit;

public class DebugAndMenuTests : TestBase
{
	[Fact]
	public void FpsCounterShowsRateAndColour()
	{
		GUIText text = Make<GUIText>("Fps");
		FPSCounter counter = text.gameObject.AddComponent<FPSCounter>();
		// The counter stays off until EnableOnScreenLogging turns it on.
		Assert.False(counter.enabled);
		counter.EnableOnScreenLogging(true);
		Frames(10);
		Assert.Equal("10.00 FPS : 10.00 Avg FPS", text.text);
		Assert.Equal(Color.red, text.material.color);
		// Frames of 0.02 s are fed until the reading leaves 10; 50 FPS then shows green where 10
		// showed red.
		for (int i = 0; i < 60 && text.text.StartsWith("10"); ++i)
			StandIn.Frame(0.02f);
		Assert.Equal("50.00 FPS : 30.00 Avg FPS", text.text);
		Assert.Equal(Color.green, text.material.color);
		// At time scale 0 the current rate reads 0 while the average lags; back at 1, the text
		// shows no NaN.
		Time.timeScale = 0;
		Frames(125, 0.02f);
		Assert.Equal("0.00 FPS : 15.00 Avg FPS", text.text);
		Time.timeScale = 1;
		Frames(120, 0.02f);
		Assert.StartsWith("50.00 FPS : ", text.text);
		Assert.DoesNotContain("NaN", text.text);
	}

	[Fact]
	public void DebugCamerasOptionsAndRotatorsFollowKeysButtonsCurvesAndTime()
	{
		CameraDebugController fly = Make<CameraDebugController>("DebugCamera");
		StandIn.SetKey(KeyCode.RightArrow, true);
		StandIn.SetKey(KeyCode.UpArrow, true);
		Frames(10);
		// Right and Up held turn the camera to 30 degrees of yaw and move it forward.
		Assert.Equal(30.0f, fly.transform.eulerAngles.y, 2);
		Assert.True(fly.transform.position.z > 50.0f && fly.transform.position.x > 10.0f);
		// Left and Right held together cancel, and with Up released the camera stays put.
		StandIn.SetKey(KeyCode.LeftArrow, true);
		StandIn.SetKey(KeyCode.UpArrow, false);
		Vector3 position = fly.transform.position;
		Frames(5);
		Assert.Equal(30.0f, fly.transform.eulerAngles.y, 2);
		Near(position, fly.transform.position);

		Camera camera = Make<Camera>("Camera");
		foreach (System.Type effect in new[] { typeof(RealBloom), typeof(AA), typeof(GlobalFog), typeof(Tonemapping) })
			camera.gameObject.AddComponent(effect);
		camera.gameObject.AddComponent<DebugOptions>();
		// The AA button toggles only AA; bloom stays on.
		StandIn.PressGuiButton("AA");
		StandIn.Frame(FrameSeconds);
		Assert.False(camera.GetComponent<AA>().enabled);
		Assert.True(camera.GetComponent<RealBloom>().enabled);
		StandIn.PressGuiButton("AA");
		StandIn.Frame(FrameSeconds);
		Assert.True(camera.GetComponent<AA>().enabled);

		camera.transform.position = new Vector3(0, 5, 0);
		CameraTranslate dolly = camera.gameObject.AddComponent<CameraTranslate>();
		// The curve maps t to t, so z equals Time.time while x and y stay 0 and 5.
		dolly.mTranslationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(100, 100));
		Frames(2);
		Near(new Vector3(0, 5, Time.time), camera.transform.position);

		GameObjectRotate spinner = Make<GameObjectRotate>("Spinner");
		spinner.axis = Vector3.up;
		spinner.rotateSpeed = 40.0f;
		Frames(10);
		Assert.Equal(40.0f, spinner.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void MenusRestoreTheLastClickedSelectionAndCentreOnIt()
	{
		var menu = new GameObject("Menu");
		menu.SetActive(false);
		UISelectOnEnable select = menu.AddComponent<UISelectOnEnable>();
		UIButton play = Make<UIButton>("Play", menu), options = Make<UIButton>("Options", menu);
		select.selectedOnEnable = play.gameObject;
		menu.SetActive(true);
		StandIn.Frame(FrameSeconds);
		Assert.Same(play.gameObject, UICamera.selectedObject);
		Assert.Equal(UICamera.ControlScheme.Controller, UICamera.currentScheme);
		options.SendMessage("OnClick");
		Assert.Same(options.gameObject, select.selectedOnEnable);
		menu.SetActive(false);
		UICamera.selectedObject = null;
		menu.SetActive(true);
		Assert.Same(options.gameObject, UICamera.selectedObject);

		UIPanel panel = Make<UIPanel>("Panel");
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		UIScrollView scroll = panel.gameObject.AddComponent<UIScrollView>();
		scroll.canMoveHorizontally = false;
		GameObject item = Scenes.Child(panel.gameObject, "Item3");
		item.transform.localPosition = new Vector3(40, -120, 0);
		item.AddComponent<UICenterOnSelect>();
		UICamera.selectedObject = item;
		Frames(30);
		// The scroll view can't move horizontally, so only y is centred: the item at y -120 puts
		// the panel at y 120, with x left at 0.
		Near(new Vector3(0, 120, 0), panel.transform.localPosition);
		// Without a scroll view, the clipped panel centres the item on both axes.
		UIPanel plain = Make<UIPanel>("Plain");
		plain.clipping = UIDrawCall.Clipping.SoftClip;
		GameObject entry = Scenes.Child(plain.gameObject, "Entry");
		entry.transform.localPosition = new Vector3(40, -120, 0);
		entry.AddComponent<UICenterOnSelect>();
		UICamera.selectedObject = entry;
		Frames(30);
		Near(new Vector3(-40, 120, 0), plain.transform.localPosition);

		// Each centring brings the chosen item to the centre, on the scroll view's free axis only.
		UIPanel grid = Make<UIPanel>("Grid");
		grid.gameObject.AddComponent<UIScrollView>().canMoveVertically = false;
		UICenterOnChild centre = Make<UICenterOnChild>("Centre", grid.gameObject);
		GameObject cell = Scenes.Child(centre.gameObject, "Cell");
		cell.transform.localPosition = new Vector3(-30, 10, 0);
		cell.AddComponent<UICenterOnSelect>();
		GameObject next = Scenes.Child(centre.gameObject, "Next");
		next.transform.localPosition = new Vector3(-90, 20, 0);
		next.AddComponent<UICenterOnSelect>();
		UICamera.selectedObject = cell;
		Frames(30);
		// Only x may move: the cell at x -30 puts the panel at 30, then the cell at -90 puts it at
		// 90.
		Near(new Vector3(30, 0, 0), grid.transform.localPosition);
		UICamera.selectedObject = next;
		Frames(30);
		Near(new Vector3(90, 0, 0), grid.transform.localPosition);
		centre.enabled = false;
		grid.transform.localPosition = Vector3.zero;
		// Clearing first makes the next assignment a new selection; with UICenterOnChild disabled
		// the panel stays put.
		UICamera.selectedObject = null;
		UICamera.selectedObject = cell;
		Frames(5);
		Near(Vector3.zero, grid.transform.localPosition);
	}

	[Fact]
	public void RubberbandOffsetsItsAnimationAndRandomGeneratorsRepeatBySeed()
	{
		var go = new GameObject("Crowd");
		go.SetActive(false);
		Animation animation = go.AddComponent<Animation>();
		animation.clip = new AnimationClip { name = "Cheer", length = 4.0f };
		RubberbandAI rubber = go.AddComponent<RubberbandAI>();
		rubber.mStartAnimationNormalizedTime = 0.25f;
		rubber.mAnimationSpeed = 1.5f;
		go.SetActive(true);
		StandIn.Frame(FrameSeconds);
		// A normalised start of 0.25 on a 4 s clip gives time 1.0.
		Assert.Equal(1.0f, animation["Cheer"].time);
		Assert.Equal(1.5f, animation["Cheer"].speed);

		var first = new RandomGenerator(42);
		var second = new RandomGenerator(42);
		for (int i = 0; i < 20; ++i)
		{
			// Equal seeds give equal ints and floats; the int bound is exclusive, so Range(0, 3)
			// yields 0 to 2.
			int value = first.Range(0, 3);
			Assert.InRange(value, 0, 2);
			Assert.Equal(value, second.Range(0, 3));
			float f = first.Range(-2.0f, 2.0f);
			Assert.InRange(f, -2.0f, 2.0f);
			Assert.Equal(f, second.Range(-2.0f, 2.0f));
		}
		// Setting Seed restarts the sequence as a new generator with that seed would; the default
		// constructor picks a seed from 0 to 1000.
		second.Seed = 7;
		var third = new RandomGenerator(7);
		Assert.Equal(third.Range(0, 1000), second.Range(0, 1000));
		Assert.InRange(new RandomGenerator().Seed, 0, 1000);
	}
}
