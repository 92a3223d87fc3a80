// Small working replacement for NGUI's UIToggle and UISlider: a value that runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private float mValue;

	public float value
	{
		get { return mValue; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (mValue == clamped) return;
			mValue = clamped;
			EventDelegate.Execute(onChange);
		}
	}
}
