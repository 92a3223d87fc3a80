using UnityEngine;

public class CameraTranslate : MonoBehaviour {
	public AnimationCurve mTranslationCurve;
	
	private Vector3 mStartPosition = Vector3.zero;
	// Use this for initialization
	void Start () {
		mStartPosition = GetComponent<Camera>().transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		// Position is the start position plus the forward axis times the curve, sampled at
		// absolute Time.time rather than time since Start.
		GetComponent<Camera>().transform.position = mStartPosition + GetComponent<Camera>().transform.forward * mTranslationCurve.Evaluate(Time.time);
	}
}
