/*
 * Debug camera flight: the arrow keys turn this object about its own up axis and move it along its
 * facing, both scaled per second.
 */
using U = UnityEngine;

public class CameraDebugController : U.MonoBehaviour
{
	public float mAngleSpeed = 30.0f;
	public float mTranslationSpeed = 100.0f;

	void Update()
	{
		float angle = 0.0f;
		
		if(U.Input.GetKey(U.KeyCode.LeftArrow))
			angle = -mAngleSpeed;
		
		// Both turn keys together cancel out because Right adds to Left's value; for Up and Down
		// held together, Down wins.
		if(U.Input.GetKey(U.KeyCode.RightArrow))
			angle += mAngleSpeed;
			
		float speed = 0.0f;
			
		if(U.Input.GetKey(U.KeyCode.UpArrow))
			speed = mTranslationSpeed;
			
		if(U.Input.GetKey(U.KeyCode.DownArrow))
			speed = -mTranslationSpeed;
		
		transform.Rotate(U.Vector3.up, angle* U.Time.deltaTime);
		transform.position += transform.forward* speed* U.Time.deltaTime;
	}
}
