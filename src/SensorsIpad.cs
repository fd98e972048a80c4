/*
 * Reads the device accelerometer and gyroscope through Unity Input and reports both sensors as
 * available.
 */
using UnityEngine;

public class SensorsIpad : ISensors
{
	private Vector3 _tmp = new Vector3();

	public SensorsIpad()
	{
		_caps.accelerometer = true;
		_caps.gyroscope = true;
	}

	public override Vector3 GetAccelerationVector()
	{
		_tmp.x = Input.acceleration.x;
		_tmp.y = Input.acceleration.y;
		// Z is negated, so this axis differs in sign from Input.acceleration.
		_tmp.z = -Input.acceleration.z;

		// Vector3 is a struct, so the caller gets a copy and later calls do not change it.
		return _tmp;
	}

	public override Vector3 GetRotationDelta()
	{
		return Input.gyro.rotationRate;
	}
}
