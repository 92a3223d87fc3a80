using UnityEngine;

// This is the implementation of the 'Time Scale' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaScaleTimeClip : CinemaClipBase
{    
    public AnimationCurve TimeScaleCurve;
	private float mTimeScaleOnStart;

    static CinemaScaleTimeClip()
	{
		// This call is required to make the clip and its properties available in the
		// CinemaEditor. After calling this method clip properties can be edited
		// in the editor.
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaScaleTimeClip>();
		descriptor.UiName = "Time Scale";
		descriptor.Tooltip = "Scales time based on a predefined curve";
		
		// Now register this clip so it can be found when adding clips in the CinemaEditor window.
		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	// When implementing a derived class this method will be called when the clip starts playing.
	protected override void OnStartClip(CinemaMode mode)
	{		
		// Saved so that the end or an abort can restore the time scale that was active before the
		// clip.
		mTimeScaleOnStart = Time.timeScale;
		// Camera.main must exist, and a main camera with no EnableVignetting receiver makes
		// SendMessage report an error.
		Camera.main.SendMessage("EnableVignetting");
	}
	
	// When implementing a derived class this method will be called when
	// the clip is getting updated.
	// If the method returns true then it's considered done and the clip is
	// removed from the list of active clips.
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		bool isFinished = base.OnUpdateClip(mode);
		if(!isFinished)
		{
           // In skip mode the curve is not applied; the time scale stays as it was until the clip
           // ends.
           if(mode != CinemaMode.Skip)
            Update();
		}
		else
		{
			// The saved scale is restored only on the finishing update.
			Time.timeScale = mTimeScaleOnStart;
			Camera.main.SendMessage("DisableVignetting");
		}
		
		return isFinished;
	}

    private void Update()
    {
        // Progress is normalized, so 1.5 s into a 3 s clip samples the curve at 0.5.
        Time.timeScale = TimeScaleCurve.Evaluate(ClipTime / DurationInSeconds);
    }

    protected override void OnResetClip()
    {
        base.OnResetClip();
    }

    protected override void OnAbortClip()
    {    
        base.OnAbortClip();
        // An aborted clip restores the time scale and vignetting as its end would.
        Time.timeScale = mTimeScaleOnStart;
        Camera.main.SendMessage("DisableVignetting");
    }
}
