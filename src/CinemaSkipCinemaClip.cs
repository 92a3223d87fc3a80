using UnityEngine;

// This is the implementation of the 'Skip clip, that skip the rest of the cinema.
[System.Serializable]
public class CinemaSkipCinemaClip : CinemaClipBase
{    	
	public Texture2D SkipButtonTexture;
	public Vector2 SkipButtonPosition;
	
	private bool mSkipActivated;
	private bool mSkipCommandSent;
	
	private Rect mSkipButtonRect;
	
	private bool mFirstTimeRun;
	
	static CinemaSkipCinemaClip()
	{
		// This call is required to make the clip and its properties available in the
		// CinemaEditor. After calling this method clip properties can be edited
		// in the editor.
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaSkipCinemaClip>();
		descriptor.UiName = "Skip Cinema";
		descriptor.Tooltip = "Allows the player to skip the rest of the cinema";
		
		// Now register this clip so it can be found when adding clips in the CinemaEditor window.
		CinemaClipRegistry.RegisterClipType(descriptor);
	}
	
	public override CinemaCommand GetCinemaCommand()
	{
		CinemaCommand command = CinemaCommand.None;
		
		// The skip command is handed out once; later calls return None even though skip stays
		// active.
		if (mSkipActivated && !mSkipCommandSent)
		{
			command = CinemaCommand.SkipCinema;
			mSkipCommandSent = true;
		}
			
		return command;
	}
	
	public override void OnGUI(CinemaMode mode)
	{	 	
 		// The button is drawn only until skip is activated; GUIStyle.none draws just the texture.
 		if(!mSkipActivated )
		{
			bool btnSkipPressed = GUI.Button(mSkipButtonRect, SkipButtonTexture, GUIStyle.none);
			if(btnSkipPressed)
			{
				mSkipActivated = true;
			}
		}
	}

	// When implementing a derived class this method will be called when the clip starts playing.
	protected override void OnStartClip(CinemaMode mode)
	{		
		// Reset on every start so that a replayed cinema can be skipped again.
		mSkipActivated = false;
		mSkipCommandSent = false;
		
		// SkipButtonTexture must be set; the button rect takes its pixel size at
		// SkipButtonPosition.
		int textureWidth = SkipButtonTexture.width;
		int textureHeight = SkipButtonTexture.height;
		mSkipButtonRect = new Rect(SkipButtonPosition.x, 
				SkipButtonPosition.y, 
				textureWidth, textureHeight);
	}
	
	// When implementing a derived class this method will be called when
	// the clip is getting updated.
	// If the method returns true then it's considered done and the clip is
	// removed from the list of active clips.
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		bool isFinished = base.OnUpdateClip(mode);
		
		// While time is paused, with zero delta, input is ignored and the clip never finishes.
		if(Time.deltaTime < Mathf.Epsilon)
		{
			return false;
		}
		
		// test keyboard or game pad "skip" key
		bool testSkipKey = Input.GetKeyDown(KeyCode.A);
		bool testSelectJoyButton = Input.GetButtonDown ("Select");
		
		// Key A skips at once; Select counts only when there is no left mouse press and no touch
		// on that frame.
		if(testSkipKey)
		{
			mSkipActivated = true;		
		}
		else if(testSelectJoyButton)
		{
			// for mouse we should check for mouse buttons
			bool testMouseSelectButton = Input.GetMouseButtonDown(0);
			
			// for touch
			bool testTouchSelect = (Input.touchCount > 0);
			
			// only when no mouse or touch input are being used
			if(!testMouseSelectButton && !testTouchSelect)
			{
				mSkipActivated = true;
			}
		}
		
		// The clip finishes only after GetCinemaCommand has sent the skip, so the command cannot
		// be dropped.
		if(mSkipActivated && mSkipCommandSent)
		{
			isFinished = true;
		}
		
		return isFinished;
	}
		
	
}
