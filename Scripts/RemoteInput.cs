/*
 * Static facade shaped like Unity's Input sensor API that reads the manager's primary source,
 * which is the first registered networked source if there is one and the local device's source
 * otherwise.
 */
using UnityEngine;

/// <summary>
/// RemoteInput
/// Provides the primary interface to remote input data, which can come
/// from a local device or a device remote over the network.
/// </summary>
public sealed class RemoteInput
{
	public static Gyroscope	gyro = new Gyroscope();
	public static Compass	compass = new Compass();

	/// <summary>
	/// Resolved on every read rather than cached, so a change of primary source after registration
	/// or disconnect shows up at once; reading before the manager's Awake sets instance throws a
	/// null reference.
	/// </summary>
	public static RemoteInputSource source { get { return RemoteInputManager.instance.primarySource; } }

	public static bool isMine { get { return source.isMine; } }

	public static Vector3	acceleration { get { return source.acceleration; } }
	public static int		accelerationEventCount { get { return source.accelerationEventCount; } }
	public static bool		compensateSensors { get { return source.compensateSensors; } }

	/// <summary>
	/// Holds no state of its own; the static gyro field is its shared instance, and each getter
	/// reads the current source.
	/// </summary>
	public sealed class Gyroscope
	{
		public Quaternion	attitude { get { return source.gyro.attitude; } }
		public bool			enabled { get { return source.gyro.enabled; } }
		public Vector3		gravity { get { return source.gyro.gravity; } }
		public Vector3		rotationRate { get { return source.gyro.rotationRate; } }
		public Vector3		rotationRateUnbiased { get { return source.gyro.rotationRateUnbiased; } }
		public float		updateInterval { get { return source.gyro.updateInterval; } }
		public Vector3		userAcceleration { get { return source.gyro.userAcceleration; } }
	}

	public sealed class Compass
	{
		public bool		enabled { get { return source.compass.enabled; } }

		public float	headingAccuracy { get { return source.compass.headingAccuracy; } }
		public float	magneticHeading { get { return source.compass.magneticHeading; } }			
		public Vector3	rawVector { get { return source.compass.rawVector; } } 	
		public float	trueHeading { get { return source.compass.trueHeading; } } 
	}
}
