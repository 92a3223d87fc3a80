// Small working replacement for NGUI's buttons: UIButtonColor's states and UIButton's enabled flag.
// A disabled button shows the Disabled state and ignores presses.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	private State mState = State.Normal;

	public State state
	{
		get { return mState; }
		set
		{
			if (mState != State.Disabled || value == State.Disabled) mState = value;
		}
	}

	public virtual bool isEnabled
	{
		get { return mState != State.Disabled; }
		set
		{
			if (value == isEnabled) return;
			mState = value ? State.Normal : State.Disabled;
		}
	}
}

// A click (the OnClick message NGUI's camera sends) runs onClick with UIButton.current set.
public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (!isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}
