/*
 * Stores the name of the last collider that entered this trigger as the selected track, starting
 * from "track01".
 */
using UnityEngine;

public class CourseSelectUiManager : MonoBehaviour
{
	private string mSelectedTrackName = "track01"; //default
	public string SelectedTrackName{ get { return mSelectedTrackName; } }
	
	private void OnTriggerEnter( Collider other )
	{
		mSelectedTrackName = other.name;
	}
}
