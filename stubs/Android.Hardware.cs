// Stand-in for Android.Hardware of Mono.Android: the sensor service. The device has one
// accelerometer; no values arrive until the host sends them with
// SensorManager.DispatchSensorChanged(type, values), which calls the registered listeners.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Hardware
{
	public enum SensorType
	{
		All = -1,
		Accelerometer = 1,
		MagneticField = 2,
		Orientation = 3,
		Gyroscope = 4,
		Light = 5,
		Pressure = 6,
		Proximity = 8,
		Gravity = 9,
		LinearAcceleration = 10,
		RotationVector = 11,
	}

	public enum SensorDelay
	{
		Fastest = 0,
		Game = 1,
		Ui = 2,
		Normal = 3,
	}

	public enum SensorStatus
	{
		NoContact = -1,
		Unreliable = 0,
		AccuracyLow = 1,
		AccuracyMedium = 2,
		AccuracyHigh = 3,
	}

	public sealed class Sensor : Java.Lang.Object
	{
		internal Sensor(SensorType type, string name, float maximumRange)
		{
			Type = type;
			Name = name;
			MaximumRange = maximumRange;
		}

		public SensorType Type { get; private set; }
		public string Name { get; private set; }
		public float MaximumRange { get; private set; }
	}

	public class SensorEvent : Java.Lang.Object
	{
		internal SensorEvent(Sensor sensor, float[] values)
		{
			Sensor = sensor;
			Values = Array.AsReadOnly((float[])values.Clone());
			// Timestamp here has only millisecond resolution, and Accuracy is fixed at
			// AccuracyHigh, whereas Android reports nanosecond timestamps and the sensor's actual
			// accuracy.
			Timestamp = SystemClock.ElapsedRealtime() * 1000000L;
			Accuracy = SensorStatus.AccuracyHigh;
		}

		public Sensor Sensor { get; private set; }
		public IList<float> Values { get; private set; }

		/// <summary>
		/// Nanoseconds.
		/// </summary>
		public long Timestamp { get; private set; }
		public SensorStatus Accuracy { get; private set; }
	}

	public interface ISensorEventListener : IJavaObject
	{
		void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
		void OnSensorChanged(SensorEvent e);
	}

	public class SensorManager : Java.Lang.Object
	{
		public const float StandardGravity = 9.80665f;

		readonly List<Sensor> sensors = new List<Sensor>();
		readonly List<KeyValuePair<ISensorEventListener, Sensor>> listeners = new List<KeyValuePair<ISensorEventListener, Sensor>>();

		public SensorManager()
		{
			sensors.Add(new Sensor(SensorType.Accelerometer, "Accelerometer", 2 * StandardGravity));
		}

		public IList<Sensor> GetSensorList(SensorType type)
		{
			return sensors.FindAll(s => type == SensorType.All || s.Type == type);
		}

		public Sensor GetDefaultSensor(SensorType type)
		{
			return sensors.Find(s => s.Type == type);
		}

		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay samplingPeriodUs)
		{
			if (listener == null || sensor == null || !sensors.Contains(sensor))
			{
				return false;
			}
			lock (listeners)
			{
				listeners.Add(new KeyValuePair<ISensorEventListener, Sensor>(listener, sensor));
			}
			return true;
		}

		public void UnregisterListener(ISensorEventListener listener)
		{
			lock (listeners)
			{
				listeners.RemoveAll(pair => pair.Key == listener);
			}
		}

		/// <summary>
		/// Host side: the sensor of this type measured values; each listener of it is told.
		/// Returns how many listeners were told.
		/// </summary>
		public int DispatchSensorChanged(SensorType type, params float[] values)
		{
			KeyValuePair<ISensorEventListener, Sensor>[] targets;
			lock (listeners)
			{
				targets = listeners.FindAll(pair => pair.Value.Type == type).ToArray();
			}
			foreach (KeyValuePair<ISensorEventListener, Sensor> target in targets)
			{
				target.Key.OnSensorChanged(new SensorEvent(target.Value, values));
			}
			return targets.Length;
		}
	}
}
