using Android.Content;
using Android.Hardware;

using Delta.InputSystem.Devices;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.InputSystem.MonoDroid
{
    /// <summary>
    /// Reports as connected even when the device has no sensor; Acceleration then reads as zero.
    /// </summary>
    internal class MonoDroidAccelerometer : BaseAccelerometer
    {
        /// <summary>
        /// Gets a value indicating whether the accelerometer is connected.
        /// </summary>
        public override bool IsConnected
        {
            get { return true; }
        }


        /// <summary>
        /// Receives sensor callbacks from Android; inheriting Java.Lang.Object is needed for the
        /// Java side to call this listener.
        /// </summary>
        private class AccelerometerListener : Java.Lang.Object, ISensorEventListener
        {
            /// <summary>
            /// This method is not needed and implemented due it is required by the interface.
            /// </summary>
            public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy) { }

            /// <summary>
            /// Called when sensor reports new values on the accelerometer.
            /// </summary>
            /// <param name="e">The new data from the accelerometer.</param>
            public void OnSensorChanged(SensorEvent e)
            {
                // Values 0, 1 and 2 are the X, Y and Z axes of the sensor event.
                this.Acceleration.X = e.Values[0];
                this.Acceleration.Y = e.Values[1];
                this.Acceleration.Z = e.Values[2];
            }

            public Vector Acceleration = Vector.Zero;
        }

        /// <value>
        /// Gets the current acceleration 
        /// </value>
        public override Vector Acceleration
        {
            // The listener stays null when the constructor returned early; zero is reported then.
            get { return this.listener != null ? this.listener.Acceleration : Vector.Zero; }
        }

        /// <value>
        /// Gets the current rotation relative to the ground.
        /// Always 0 on this platform.
        /// </value>
        public override float Rotation
        {
            get { return 0.0f; }
        }


        private AccelerometerListener listener;
        private Sensor sensor;

        /// <summary>
        /// Constructs a MonoDroidAccelerometer.
        /// </summary>
        public MonoDroidAccelerometer()
        {
            Context context = MonoDroidActivity.CurrentContext;
            var sensorManager = (SensorManager) context.GetSystemService(Context.SensorService);
            
            // Leaves sensor and listener null if the service or sensor is missing.
            if (sensorManager == null)
            {
                // Service is not available on this device.
                return;
            }

            var sensors = sensorManager.GetSensorList(SensorType.Accelerometer);
            
            if (sensors.Count == 0)
            {
                // Device does not have requested sensor.
                return;
            }

            // Uses the first accelerometer reported by the device.
            this.sensor = sensors[0];
            this.listener = new AccelerometerListener();

            // SensorDelay.Game asks for an update rate suited to games. A failed registration is
            // only logged, so Acceleration then stays at zero.
            bool success = sensorManager.RegisterListener(this.listener, this.sensor, SensorDelay.Game);
            
            if (!success)
            {
                Log.Warning("Failed to listen on the Accelerometer!");
            }
        }
    }
}
