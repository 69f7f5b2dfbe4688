/*
 * Buffers Android touch events and applies them to the engine's touch state once per update.
 * Events raised by MonoDroidWindow.TouchEvent reach OnTouch, which appends raw pixel records to a
 * shared list under a static lock. Update drains that list in arrival order under the same lock.
 * It scales each position to the configured resolution, converts it to quadratic space, then
 * either changes a touch's state or moves an already active touch.
 */
using Delta.InputSystem.Data;
using Delta.InputSystem.Devices;
using BralaVan;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;
using System.Collections.Generic;

namespace Delta.InputSystem.MonoDroid.Devices
{
    public class MonoDroidTouch : BaseTouch
    {
        /// <summary>
        /// Filled by OnTouch and emptied by Update, so it only holds events received since the last
        /// update.
        /// </summary>
        private List<NativeTouch> nativeTouches;
        
        public MonoDroidTouch()
        {
            nativeTouches = new List<NativeTouch>();

            MonoDroidWindow.TouchEvent += OnTouch;
        }

        public bool OnTouch(Android.Views.MotionEvent e)
        {
            // The two numeric masks are kept as written. An event is dropped unless the device's
            // Sources contain every bit of one mask, and returning true still reports the dropped
            // event as handled.
            if (((int)e.Device.Sources & 1048584) != 1048584 && ((int)e.Device.Sources & 4098) != 4098)
                return true;

            lock (lockObject)
            {
                // ActionMasked strips the pointer-index bits, so secondary-finger PointerDown and
                // PointerUp match these cases, and ActionIndex names the finger that changed.
                Android.Views.MotionEventActions motionEventActions = e.ActionMasked;
                int pointerIndex = e.ActionIndex;
                int pointerId = e.GetPointerId(pointerIndex);
                switch(motionEventActions)
                {
                    // New Touch...
                    case Android.Views.MotionEventActions.Down:
                    case Android.Views.MotionEventActions.PointerDown:
                        nativeTouches.Add(new NativeTouch(pointerId, InputState.Pressed, e.GetX(pointerIndex), e.GetY(pointerIndex)));
                        break;

                    // End Touch...
                    case Android.Views.MotionEventActions.Up:
                    case Android.Views.MotionEventActions.Cancel:
                    case Android.Views.MotionEventActions.PointerUp:
                        nativeTouches.Add(new NativeTouch(pointerId, InputState.Release, e.GetX(pointerIndex), e.GetY(pointerIndex)));
                        break;

                    // Touch is moving...
                    case Android.Views.MotionEventActions.Move:
                        // A move event has no single changed pointer, so every finger is recorded;
                        // two moving fingers give two Given entries.
                        int pointerCount = e.PointerCount;
                        for (int i = 0; i < pointerCount; ++i)
                        {
                            int id = e.GetPointerId(i);
                            nativeTouches.Add(new NativeTouch(id, InputState.Given, e.GetX(i), e.GetY(i)));
                        }
                        break;
                }
            }

            return true;
        }

        protected override void Update()
        {
            base.Update();
            
            lock (lockObject)
            {
                for (int i = 0; i < nativeTouches.Count; ++i)
                {
                    NativeTouch touch = nativeTouches[i];
                    // Each ratio maps viewport pixels to Settings.Resolution units; a resolution
                    // width of 1280 over a viewport width of 640 doubles x, so 100 becomes 200.
                    Point pointerPosition = new Point(touch.X * (Settings.Resolution.Width / Application.Window.ViewportPixelWidth), touch.Y * (Settings.Resolution.Height / Application.Window.ViewportPixelHeight));
                    Point quadraticPosition = Screen.ToQuadraticSpace(pointerPosition);

                    switch(touch.InputState)
                    {
                        case InputState.Pressed:
                        case InputState.Release:
                            ChangeState(new TouchData(touch.Id, quadraticPosition, quadraticPosition, touch.InputState));
                            break;

                        // Update position...
                        case InputState.Given:
                            // A move only updates a touch that is already active, so a move whose
                            // id has no active touch is discarded.
                            TouchData save = GetActiveTouch(touch.Id);
                            if (save != null)
                                save.Position = quadraticPosition;
                            break;
                    }
                }
                // Clearing inside the lock ensures each buffered event is applied exactly once.
                nativeTouches.Clear();
            }
        }

        /// <summary>
        /// Static, so every instance shares one lock while each has its own list.
        /// </summary>
        private static object lockObject = new object();

        private struct NativeTouch
        {
            public int Id;
            public InputState InputState;
            public float X, Y;

            public NativeTouch(int id, InputState inputState, float x, float y)
            {
                this.Id = id;
                this.InputState = inputState;
                this.X = x;
                this.Y = y;
            }
        }
    }
}
