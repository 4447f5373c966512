/*
 * Aims a camera by the device gyroscope: for the first 60 frames it copies the attitude and
 * records it as a baseline, then eases toward the attitude relative to that baseline, always 10
 * units back from the origin.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour {

	public GUIText debugWatch1;
	public GUIText debugWatch2;
	public Camera targetCamera;
		
	/// <summary>
	/// Counts calibration frames; the baseline is overwritten each frame until this reaches 60.
	/// </summary>
	int haveInitialRotation;
	Quaternion initialRotation;
		
	// Use this for initialization
	void Start () {
		
		if(Input.gyro == null)
		{
			debugWatch1.text = "No gyro detected";
			return;
		}
		
		Input.gyro.enabled = true;
		haveInitialRotation = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Input.gyro == null)
		{
			debugWatch1.text = "No gyro detected";
			return;
		}
		
		debugWatch1.text = "Gyro: " + Input.gyro.enabled + " : " + Input.gyro.attitude;
		debugWatch2.text = string.Empty + initialRotation;
 
		targetCamera.gameObject.transform.position = Vector3.zero;
		
		Vector3 orientation = Input.gyro.attitude.eulerAngles;
		Quaternion rotation = Quaternion.Euler(-orientation.x, -orientation.y, orientation.z);
		
		if(haveInitialRotation < 60)
		{
			initialRotation = rotation;
			targetCamera.gameObject.transform.rotation = rotation;
			haveInitialRotation++;
		}
		else
		{
			rotation = Quaternion.Inverse(initialRotation) * rotation;
			// The blend factor is deltaTime times 12, so at 60 fps (1/60 s) each frame moves 0.2
			// of the way.
			targetCamera.gameObject.transform.rotation = Quaternion.Slerp(targetCamera.gameObject.transform.rotation, rotation, Time.deltaTime * 60.0f * 0.2f);
		}
		
		// Local-space move, so the camera sits 10 units behind the origin along its own view axis
		// and faces it.
		targetCamera.gameObject.transform.Translate(0, 0, -10);
		
	}
}
