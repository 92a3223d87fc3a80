/*
 * Spins the object about the axis vector by rotateSpeed degrees per second, scaled by frame time.
 */
using UnityEngine;

public class GameObjectRotate : MonoBehaviour
{	
	private float angleStep = 0;
	public float rotateSpeed = 4; 
	public Vector3 axis = new Vector3(0.0f, 0.0f, 0.0f);
	
	void Update () 
	{
		angleStep = rotateSpeed * Time.deltaTime;
		transform.Rotate(axis, angleStep);
		angleStep = angleStep>360?0.0f:angleStep;
	}
}
