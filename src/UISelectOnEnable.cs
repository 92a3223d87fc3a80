/*
 * When enabled, switches the UI to controller input and selects the stored object. Clicks on child
 * buttons replace that object, so focus comes back to the last clicked button.
 */
using UnityEngine;

public class UISelectOnEnable : MonoBehaviour
{
    public GameObject selectedOnEnable;

	protected virtual void OnEnable()
    {
        if (selectedOnEnable)
        {
            UICamera.currentScheme = UICamera.ControlScheme.Controller;
	        UICamera.selectedObject = selectedOnEnable;
        }
	}

	void Start()
    {
	    UIButton[] buttons = transform.GetComponentsInChildren<UIButton>(true);
		
		for (int i = 0; i < buttons.Length; ++i)
		{
			EventDelegate.Add(buttons[i].onClick, OnClick);
		}		
	}
	
	void OnClick()
    {
		// Clicks update the stored selection only when one was set; with none set they are not
		// tracked.
		if (selectedOnEnable)
		{
			selectedOnEnable = UIButton.current.gameObject;
        }
	}
}
