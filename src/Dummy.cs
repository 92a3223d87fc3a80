/*
 * A component with empty Start and Update, so it adds no behavior of its own.
 */
using U = UnityEngine;

public class Dummy : U.MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
