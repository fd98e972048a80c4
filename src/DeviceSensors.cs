using UnityEngine;

// this class provides different sensors being used in the game
// in most cases it returns filtered readings of the device sensors.
public class DeviceSensors
{
	private ISensors _sensorsHAL;
	
	public DeviceSensors()
	{
		_sensorsHAL = new ISensors();
	}

	public ISensors.SensorsCaps GetCapabilities()
	{
		return _sensorsHAL.GetCaps();
	}
	public Vector3 GetRawAccelerationVector()
	{
		return _sensorsHAL.GetAccelerationVector();
	}

	public Vector3 GetRawRotationDelta()
	{
		return _sensorsHAL.GetRotationDelta();
	}


	public class BaseFilteredOutput
	{
		private float _maxDeltaT;
		private float _Q;
		private Vector3 _prevValue;
		private Vector3 _currentValue;
		private float _lastT;
		private bool _valueWasSet;


		protected BaseFilteredOutput(float filterQ, float maxDeltaTsec)
		{
			// The stored factor is the blend weight for a gap of exactly maxDeltaTsec; shorter
			// gaps scale it down linearly.
			_Q = filterQ * maxDeltaTsec;
			_maxDeltaT = maxDeltaTsec;
		}

		public Vector3 GetNextFilteredValue()
		{
			// The first call has no history to blend with, so it takes the raw reading as it is
			// and starts the clock.
			if (!_valueWasSet)
			{
				_prevValue = _currentValue = GetRawValue();
				_lastT = Singleton.TimeMachine.totalTimeGame;
				_valueWasSet = true;
			}
			else
			{
				// apply a simple low-pass filter to the sensor data.
				float t = Singleton.TimeMachine.totalTimeGame;
				// Example: filterQ 0.5, maxDeltaTsec 1, a 0.1 s frame gives weight 0.05, so the
				// output moves 5% toward the new reading.
				float dT = _Q * ((t - _lastT) / _maxDeltaT);
				_lastT = t;

				// Long gaps such as pauses would push the weight past 1 and overshoot the raw
				// value, so it is capped at 1 to follow the reading.
				if (dT > 1)
				{
					dT = 1;
				}
				_currentValue = GetRawValue();

				_currentValue.x = Mathf.Lerp(_prevValue.x, _currentValue.x, dT);
				_currentValue.y = Mathf.Lerp(_prevValue.y, _currentValue.y, dT);
				_currentValue.z = Mathf.Lerp(_prevValue.z, _currentValue.z, dT);

				_prevValue = _currentValue;
			}

			return _currentValue;
		}

		/// <summary>
		/// Subclasses supply the reading; this base version always yields zero.
		/// </summary>
		protected virtual Vector3 GetRawValue()
		{
			// returns raw or raw-derivered vector3 sensor value
			return new Vector3();
		}
	}


	// filtered accelerometer vector output
	public class FilteredAccelerometerOutput : BaseFilteredOutput
	{
		public FilteredAccelerometerOutput(float filterQ, float maxDeltaTsec = 1) : base(filterQ, maxDeltaTsec) {}

		protected override Vector3 GetRawValue()
		{
			return Singleton.InputHandler.DeviceSensors.GetRawAccelerationVector();
		}
	}


	// filtered gyroscope vector output
	public class FilteredGyroscopeOutput : BaseFilteredOutput
	{
		public FilteredGyroscopeOutput(float filterQ, float maxDeltaTsec = 1) : base(filterQ, maxDeltaTsec) {}

		protected override Vector3 GetRawValue()
		{
			return Singleton.InputHandler.DeviceSensors.GetRawRotationDelta();
		}
	}
}
