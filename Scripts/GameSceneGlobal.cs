using UnityEngine;
using System.Linq;

public class GameSceneGlobal : MonoBehaviour
{
	public GUIText debugWatch1;
	public GUIText debugWatch2;
	public Camera targetCamera;
	public GameObject webcamDisplay;
	public GameObject gravityDirectionArrow;

	public string serverIP;
	public int serverPort = 25000;

	//---------------------

	WebCamTexture webcamTexture = null;
	TiltInput tiltInput;

	//---------------------

	void Start ()
	{
		debugWatch1.text = "";
		debugWatch2.text = "";

		webcamDisplay.SetActive(false);

		if (Application.platform == RuntimePlatform.Android
			|| Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Transform tr = webcamDisplay.transform;
			tr.rotation = tr.rotation * Quaternion.Euler(0, 90f, 0);
		}

		//start input manager
		tiltInput = TiltInput.Instance();

		//find appropriate camera
		string camToUse = null;
		// The first front camera found is kept only as a fallback; any rear camera replaces it and
		// ends the search.
		foreach (WebCamDevice cam in WebCamTexture.devices)
		{
			if (cam.isFrontFacing)
			{
				//front facing camera, defer decision until we found out if a rear camera exists first
				if (camToUse == null)
				{
					camToUse = cam.name;
				}
			} else
			{
				//if we found a rear device, prefer it and stop
				camToUse = cam.name;
				break;
			}
		}

		//use webcam
		if (camToUse != null)
		{
			webcamTexture = new WebCamTexture(camToUse); //"The Width x Height is guaranteed to be available from the given deviceName. Other resolutions might work depending on the platform / hardware, but are not guaranteed."
			webcamDisplay.SetActive(true);
			webcamDisplay.renderer.material.mainTexture = webcamTexture;
			webcamTexture.Play();
		}

		gravityDirectionArrow.transform.rotation = Quaternion.LookRotation(Vector3.up, Vector3.forward);
	}
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
		
		tiltInput.Update();

		// Without a gyro this notice stays, as the gravity readout below is written only with one.
		if (!tiltInput.HasGyro())
		{
			debugWatch1.text = "No gyro detected";
		}

		debugWatch2.text = Input.GetAxis("Tilt X").ToString() + "\n" + Input.GetAxis("Tilt Y") + "\n" + Input.GetAxis("Tilt Z");
		
		// The camera is rebuilt from the origin every frame; the later Translate calls are
		// relative, so skipping this reset would let the offsets add up frame after frame.
		targetCamera.gameObject.transform.position = Vector3.zero; //set camera back to target position

		if (tiltInput.IsCalibrating())
		{
			debugWatch1.text = "Checking gyroscope,";
			debugWatch2.text = "hold device steady...";
			
			targetCamera.gameObject.transform.rotation = Quaternion.LookRotation(Vector3.back);
			// During calibration the camera faces back and ends up at z 90 after the -10 step
			// below (100 - 10).
			targetCamera.gameObject.transform.Translate(0, 0, 100);
		} else {
			if (tiltInput.HasGyro())
			{
				debugWatch1.text = Input.gyro.gravity.x.ToString() + "\n" + Input.gyro.gravity.y + "\n" + Input.gyro.gravity.z;
			}
			debugWatch2.text = "";

			// Applies the attitude relative to the calibration pose, so the device pose held
			// during calibration maps to identity.
			targetCamera.gameObject.transform.rotation = tiltInput.GetAttitude();
		}

		//step backwards to move camera right behind the target
		targetCamera.gameObject.transform.Translate(0, 0, -10);

		Vector3 gravity2d = new Vector3(Input.gyro.gravity.x, Input.gyro.gravity.y, 0);
		// An arrow is only set when the screen-plane part of gravity is long enough for
		// LookRotation; otherwise it keeps the last direction, or the upward start pose set in
		// Start.
		if (gravity2d.magnitude > 0.01)
		{
			gravityDirectionArrow.transform.rotation = Quaternion.LookRotation(gravity2d, Vector3.forward);
		}
	}
}
