/*
 * Tracks device orientation as a singleton, reading the remote gyro when one is present and
 * enabled, and otherwise building a rotation from the "Tilt X" and "Tilt Y" input axes. Update
 * must run once per frame before GetAttitude or GetScreenRotationAngle is read. With a gyro, the
 * first 60 Update calls are calibration, and the last sample becomes the reference rotation. After
 * that, each frame eases the raw rotation toward the new sample and reports it relative to that
 * reference.
 */
using UnityEngine;

public class TiltInput
{
    /// <summary>
    /// Calibration sample counter: below 60 means calibrating, and starting at 60 without a gyro
    /// skips calibration, so initialRotation stays identity.
    /// </summary>
    int haveInitialRotation;
    Quaternion initialRotation;
    Quaternion currRotation;
    Quaternion unadjustedPrevRotation;
    Quaternion unadjustedCurrRotation;

    static TiltInput instance;

    //private singleton ctor
    TiltInput()
    {
        if (HasGyro())
        {
            haveInitialRotation = 0;
        }
        else
        {
            haveInitialRotation = 60;
        }

        //Debug
        foreach (string jname in Input.GetJoystickNames())
        {
            Debug.Log("Found Joystick: " + jname);
        }

        initialRotation = Quaternion.identity;
        currRotation = Quaternion.identity;
        unadjustedPrevRotation = Quaternion.identity;
        unadjustedCurrRotation = Quaternion.identity;
    }

    #region Singleton
    public static TiltInput Instance()
    {
        if (instance == null)
        {
            instance = new TiltInput();
        }
        return instance;
    }
    #endregion
    
    //------------------------------------------------------

    public bool HasGyro ()
    {
        return (RemoteInput.gyro != null && RemoteInput.gyro.enabled);
    }
    
    public bool IsCalibrating ()
    {
        return haveInitialRotation < 60;
    }
    
    public void Update ()
    {
        unadjustedPrevRotation = unadjustedCurrRotation;

        Quaternion tempRot = new Quaternion();
        float rotFactor = 0.0f;

        //unity's gyro is backwards from what common sense would suggest
        if (HasGyro())
        {
            rotFactor = 0.2f;

			var gyroEuler = RemoteInput.gyro.attitude.eulerAngles;
			tempRot = Quaternion.Euler(-gyroEuler.x, -gyroEuler.y, gyroEuler.z);
        } else {
            rotFactor = 0.01f;

            //fake gyro using fingers
            float yaw = Input.GetAxis("Tilt X")*180.0f;
            float pitch = -Input.GetAxis("Tilt Y")*180.0f;
            
            // A full axis value of 1 gives 180 degrees; the value named yaw turns about z, then
            // pitch about x is applied.
            tempRot = Quaternion.Euler(pitch, 0.0f, 0.0f) *
                Quaternion.Euler(0.0f, 0.0f, yaw);
        }

        if (IsCalibrating())
        {
            //store last sample for calibration
            initialRotation = tempRot;

            //we need several samples to hold
            ++haveInitialRotation;
            // On the 60th sample the attitude is set once to the raw sample, before the reference
            // is first applied.
            if (haveInitialRotation == 60)
            {
                currRotation = tempRot;
            }
        } else {
            // rotFactor is the share of the way to the target taken in a frame at 60 frames a second.
            unadjustedCurrRotation = Quaternion.Slerp(unadjustedPrevRotation, tempRot, Time.deltaTime*60.0f*rotFactor);
            // With the gyro at 30 frames a second, the blend above uses t = 1/30*60*0.2 = 0.4; the
            // inverse of the reference is then applied on the left.
            currRotation = Quaternion.Inverse(initialRotation) * unadjustedCurrRotation;
        }
    }

    public Quaternion GetAttitude ()
    {
        return currRotation;
    }
    
    public float GetScreenRotationAngle ()
    {
        // Uses the smoothed raw roll, which changes only after calibration; a roll of 30 gives
        // 150.
        return 180.0f - unadjustedCurrRotation.eulerAngles.z;
    }
}
