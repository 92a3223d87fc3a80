/*
 * Counts time from the last StartTimer call and writes it to the UILabel on the same object as
 * minutes, seconds and hundredths; StopTimer records the end time and disables the component,
 * which stops OnGUI and freezes the label.
 */
using UnityEngine;

public class StopWatch : MonoBehaviour 
{
    UILabel mLabel = null;
    float mStartTime = 0.0f;
    float mEndTime = 0.0f;

	void Start () 
    {
        mLabel = GetComponent<UILabel>();
	}

    void OnGUI()
    {
        float timeElapsed = Time.time - mStartTime;
		// For example, 75.25 s elapsed gives hundredths 25, seconds 15 and minutes 1, shown as
		// "01:15:25".
		int hundredths = (int)(timeElapsed * 100.0f) % 100;
        int secondsToDisplay = (int)(timeElapsed % 60.0f);
        int minutesToDisplay = (int)(timeElapsed / 60.0f);

		mLabel.text = minutesToDisplay.ToString("00") + ":" + secondsToDisplay.ToString("00") + ":" + hundredths.ToString("00");

    }

    public void StartTimer()
    {
        enabled = true;
        mStartTime = Time.time;
        mEndTime = 0.0f;
    }

    public void StopTimer()
    {
        mEndTime = Time.time;
        enabled = false;
    }

    public float Lap()
    {
        float lapTime = 0.0f;
        if (!enabled)
        {
            lapTime = mEndTime - mStartTime;
        }
        else
        {
            lapTime = Time.time - mStartTime;
        }

        return lapTime;
    }
}
