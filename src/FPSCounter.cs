using UnityEngine;

/// <summary>
/// Averages frame rate over fixed intervals of unscaled wall time and keeps a running mean of those
/// interval averages.
/// </summary>
public class FPSCounter : MonoBehaviour 
{
	public float updateInterval = 1.0F; 

	private float accum   = 0; // FPS accumulated over the interval 
	private int   numberOfFrames  = 0; // Frames drawn over the interval 
	private float timeLeft; // Left time for current interval
	private float mAvgFps = 0.0F;
	private float mFpsTotal = 0.0F;
	private int mCalculateFpsCount = 0;

	public bool bLogConsole = false;

	public void Awake()
	{
		// Starts disabled so Update does no work until one of the Enable methods turns it on.
		this.enabled = false;
	}

	public void EnableOnConsoleLogging(bool onConsole)
	{
		this.enabled = onConsole;
		bLogConsole = onConsole;
	}

	public void EnableOnScreenLogging(bool onScreen)
	{
		this.enabled = onScreen;
		// Needs a GUIText on the same object; disabling on-screen logging also disables the whole
		// counter, even if console logging was on.
		GetComponent<GUIText>().enabled = onScreen;
	}

	// Use this for initialization 
	public void Start() 
	{ 
		timeLeft = updateInterval; 
	} 

	// Update is called once per frame 
	void Update() 
	{
		timeLeft -= Time.unscaledDeltaTime; 
		// Sums per-frame rates, not frames, so the interval value is a mean of instantaneous FPS.
		// Multiplying by timeScale makes a paused game (timeScale 0) read as 0 FPS.
		accum    += Time.timeScale/Time.unscaledDeltaTime; 
		++numberOfFrames;

		// Interval ended - update GUI text and start new interval 
		if( timeLeft <= 0.0 ) 
		{ 
			// display two fractional digits (f2 format) 
			mCalculateFpsCount++;
			float fps = accum/numberOfFrames;
			mFpsTotal += fps;
			// Mean of interval means: intervals of 60, 30 and 30 give 40, whatever their frame
			// counts.
			mAvgFps = mFpsTotal/mCalculateFpsCount;
			string text = System.String.Format("{0:F2} FPS : {1:F2} Avg FPS",fps, mAvgFps);
			if(GetComponent<GUIText>().enabled)
			{
				UpdateGUI(fps, text);
			}
			if(bLogConsole)                
			{	                
				Debug.Log(text);                
			}                
			timeLeft = updateInterval; 
			accum    = 0.0F; 
			numberOfFrames = 0;
		} 
	}

	public void UpdateGUI(float fps, string text)
	{
		GetComponent<GUIText>().text = text; 
		// Colour bands: above 30 green, above 10 up to 30 yellow, 10 or less red.
		if(fps > 10) 
		{ 
			if(fps > 30) 
			{ 
				GetComponent<GUIText>().material.color = Color.green; 
			} 
			else 
			{
				GetComponent<GUIText>().material.color = Color.yellow; 
			}
		}
		else
		{
			GetComponent<GUIText>().material.color = Color.red; 
		}
	}	
}
