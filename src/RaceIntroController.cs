/*
 * Runs a pre-race orbit camera around the player plane. Start disables the plane's movement and
 * collision components and the camera follow script, and each LateUpdate then turns and zooms the
 * main camera from axis and button input. Pressing Start re-enables those components, starts any
 * assigned race and lap timers, and disables this component, which ends the orbit.
 */
using UnityEngine;

public class RaceIntroController : MonoBehaviour
{
    public StopWatch mRaceTimer;
    public StopWatch mLapTimer;

    public float mRotationStartX = 75;
    public float mRotationStartY = -10;
    public float mZoomStart = 10;

    public float mZoomMin = 7;
    public float mZoomMax = 15;

    public float mZoomSpeed = 100.0f;
    public float mRotateSpeed = 10.0f;
    public float mRotateYMin = -60.0f;
    public float mRotateYMax = 60.0f;

    private float mCurrentRotationX = 120;
    private float mCurrentRotationY = 10;

    private GameObject mPlayerGo;
    private CameraFollow mCameraFollow;
    private float mCurrentZoom;

    void Start()
    {
        mPlayerGo = GameObject.FindGameObjectWithTag("Player");
        mPlayerGo.GetComponent<PlaneController>().enabled = false;
        mPlayerGo.GetComponent<PlaneCollisionController>().enabled = false;

        mCameraFollow = Camera.main.GetComponent<CameraFollow>();
        mCameraFollow.enabled = false;

        Camera.main.transform.rotation = Quaternion.identity;

        mCurrentZoom = mZoomStart;
        mCurrentRotationX = mRotationStartX;
        mCurrentRotationY = mRotationStartY;
    }

    void Update()
    {
        OnUpdate();
    }

    void LateUpdate()
    {
        OnLateUpdate();
    }

    void OnUpdate()
    {
        if (Input.GetButton("Start"))
        {
            mPlayerGo.GetComponent<PlaneController>().enabled = true;
            mPlayerGo.GetComponent<PlaneCollisionController>().enabled = true;

            mCameraFollow.enabled = true;

            if (mRaceTimer != null)
            {
                mRaceTimer.StartTimer();
            }

            if (mLapTimer != null)
            {
                mLapTimer.StartTimer();
            }

            enabled = false;
        }
    }

    void OnLateUpdate()
    {
        Camera.main.transform.position = Vector3.zero;

        // Horizontal input is negated, so pushing right lowers the yaw angle.
        float rotateX = (-1) * Input.GetAxis("Horizontal");
        float rotateY = Input.GetAxis("Vertical");

        mCurrentRotationX += rotateX * mRotateSpeed * Time.deltaTime;
        mCurrentRotationY += rotateY * mRotateSpeed * Time.deltaTime;

        // Only pitch is clamped, to -60..60 with the default settings; yaw can grow without limit.
        mCurrentRotationY = Mathf.Clamp(mCurrentRotationY, mRotateYMin, mRotateYMax);

        Camera.main.transform.rotation = Quaternion.Euler(mCurrentRotationY, mCurrentRotationX, 0);

        if (Input.GetButton("Accelerate"))
        {
            mCurrentZoom -= mZoomSpeed * Time.deltaTime;
        }

        if (Input.GetButton("Brake"))
        {
            mCurrentZoom += mZoomSpeed * Time.deltaTime;
        }

        mCurrentZoom = Mathf.Clamp(mCurrentZoom, mZoomMin, mZoomMax);

        // Places the camera mCurrentZoom units behind the player along the camera's own forward
        // axis, so it always looks at the plane. With the default start zoom of 10 it sits 10
        // units back.
        Camera.main.transform.position = mPlayerGo.transform.position - Camera.main.transform.forward * mCurrentZoom;
    }
}
