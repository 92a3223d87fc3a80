// Small working replacement for NGUI's UICamera: the control scheme and the selected object, which is told
// with OnSelect when it gets the selection.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller,
	}

	public static ControlScheme currentScheme = ControlScheme.Touch;

	private static GameObject mSelected;

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			if (mSelected) mSelected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			mSelected = value;
			if (mSelected) mSelected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}
}
