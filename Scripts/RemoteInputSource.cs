/*
 * Holds one device's sensor snapshot and keeps it in step over the network. On the peer whose
 * NetworkView owns it, Start enables the device gyroscope and compass, and Update copies Unity's
 * Input values into the public fields each frame. On other peers, Update leaves the fields alone
 * and OnSerializeNetworkView fills them from the stream. Network instantiation registers the
 * source with the manager, which chooses the source that RemoteInput reads.
 */
using UnityEngine;

/// <summary>
/// RemoteInputSource
/// Source of remote input data.
/// </summary>
public sealed class RemoteInputSource : MonoBehaviour
{
	public Vector3		acceleration;
	public int			accelerationEventCount;
	public bool			compensateSensors;
	public Gyroscope	gyro = new Gyroscope();
	public Compass		compass = new Compass();

	private NetworkView				netView;

	private RemoteInputManager	_manager;
	public RemoteInputManager manager
	{
		get
		{
		    // Found by GameObject name on first use and then cached; if no object named
		    // RemoteInputManager exists, Find returns null and this line throws.
		    if (!_manager)
		    	_manager = GameObject.Find("RemoteInputManager").GetComponent<RemoteInputManager>();
			return _manager;
		}
	}

	/// <summary>
	/// Valid only after Start has fetched the NetworkView; if it is read earlier, netView is still
	/// null.
	/// </summary>
	public bool isMine { get { return netView.isMine; } }
	
	public sealed class Gyroscope
	{
		public Quaternion	attitude;
		public bool			enabled;
		public Vector3		gravity;
		public Vector3		rotationRate;
		public Vector3		rotationRateUnbiased;
		public float		updateInterval;
		public Vector3		userAcceleration;
	}

	public sealed class Compass
	{
		public bool		enabled;

		public float	headingAccuracy;			
		public float	magneticHeading;			
		public Vector3	rawVector; 					
		public float	trueHeading; 	
	}

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	public void Start()
	{
		netView = gameObject.GetComponent<NetworkView>();

		if (netView.isMine)
		{
			Input.gyro.enabled = true;
		    Input.compass.enabled = true;
		}
	}
	
	// Update is called once per frame
	public void Update()
	{
		// Don't blow away remote data!
		if (!netView.isMine) return;

	    acceleration = Input.acceleration;
	    accelerationEventCount = Input.accelerationEventCount;
		compensateSensors = Input.compensateSensors;
		
	    gyro.attitude = Input.gyro.attitude;
	    gyro.enabled = Input.gyro.enabled;
	    gyro.gravity = Input.gyro.gravity;
	    gyro.rotationRate = Input.gyro.rotationRate;
	    gyro.rotationRateUnbiased = Input.gyro.rotationRateUnbiased;
	    gyro.updateInterval = Input.gyro.updateInterval;
	    gyro.userAcceleration = Input.gyro.userAcceleration;
	    
	    compass.enabled = Input.compass.enabled;
	    compass.headingAccuracy = Input.compass.headingAccuracy;
	    compass.magneticHeading = Input.compass.magneticHeading;
	    compass.rawVector = Input.compass.rawVector;
	    compass.trueHeading = Input.compass.trueHeading;
	}
	
	/// <summary>
	/// Serialize either reads or writes depending on the stream's direction, so this call order is
	/// the wire format. Sender and receiver must list the same fields in the same order, and any
	/// new field must be added here too.
	/// </summary>
	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
	    // Data from the mobile device's input sources
	    stream.Serialize(ref acceleration);
	    stream.Serialize(ref accelerationEventCount);
		stream.Serialize(ref compensateSensors);
		
	    stream.Serialize(ref gyro.attitude);
	    stream.Serialize(ref gyro.enabled);
	    stream.Serialize(ref gyro.gravity);
		stream.Serialize(ref gyro.rotationRate);
	    stream.Serialize(ref gyro.rotationRateUnbiased);
	    stream.Serialize(ref gyro.updateInterval);
	    stream.Serialize(ref gyro.userAcceleration);
	    
	    stream.Serialize(ref compass.enabled);
	    stream.Serialize(ref compass.headingAccuracy);
	    stream.Serialize(ref compass.magneticHeading);
	    stream.Serialize(ref compass.rawVector);
	    stream.Serialize(ref compass.trueHeading);
	}
	
	/// <summary>
	/// Runs on each peer when the object is created through Network.Instantiate; RegisterSource
	/// ignores repeats.
	/// </summary>
	public void OnNetworkInstantiate(NetworkMessageInfo info)
	{
		manager.RegisterSource(this);
	}
}
