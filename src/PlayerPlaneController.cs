/*
 * Passes player input to the plane each frame and shows a wrong-way UI object when the plane faces
 * against the path direction from the PathNavigator. All three components are fetched from this
 * game object in Start.
 */
using UnityEngine;

[RequireComponent(typeof(PlaneController))]
public class PlayerPlaneController : MonoBehaviour {

    public Helpers.TransformLocationInfo mWrongWayUiGoLocation;

    private PlaneController mPlaneController;
    private PathNavigator mPathNavigator;
    private PlaneSpeedBoostGaugeController mSpeedBoostGaugeController;

    private GameObject mWrongWayUiGo;

    void Start()
    {
        mPlaneController = GetComponent<PlaneController>();
        mPathNavigator = GetComponent<PathNavigator>();
        mSpeedBoostGaugeController = GetComponent<PlaneSpeedBoostGaugeController>();

        AcquireComponents();
    }

    void Update()
    {
        if (mWrongWayUiGo)
        {
            // Both vectors have unit length, so a dot product below -0.5 means they are more than
            // 120 degrees apart. Facing straight back gives -1 and shows the warning.
            if (Vector3.Dot(transform.forward, mPathNavigator.CurrentDirection) < -0.5f)
            {
                mWrongWayUiGo.SetActive(true);
            }
            else
            {
                mWrongWayUiGo.SetActive(false);
            }
        }

        mPlaneController.HorizontalInput = InputParams.Horizontal;
        mPlaneController.VerticalInput = InputParams.Vertical;
        mPlaneController.AccelerationInput = InputParams.Acceleration;
        mPlaneController.BrakeInput = InputParams.Brake;

        if (InputParams.Boost)
        {
            mSpeedBoostGaugeController.Trigger();
        }

        InputParams.Clear();
    }

    void AcquireComponents()
    {
        mWrongWayUiGo = Helpers.FindGameObject(mWrongWayUiGoLocation, true);
    }
}
