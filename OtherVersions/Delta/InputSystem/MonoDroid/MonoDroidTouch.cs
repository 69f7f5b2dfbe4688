/*
 * Collects Android touch events per pointer id and publishes them once per frame as the active
 * touches of the base touch device. OnTouchEvent converts each pointer's action to an input state
 * and scales its position before storing it in a slot per pointer id. Update copies the active
 * slots into the base list in slot order, runs the base state and gesture handling, and then frees
 * slots that were released.
 */
using System;

using Android.Views;

using BralaVan;
using Delta.InputSystem.Devices;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;

namespace Delta.InputSystem.MonoDroid
{
    public class MonoDroidTouch : BaseTouch
    {
        /// <summary>
        /// Down actions become Pressing, lifting, cancel or outside actions become Releasing, Move
        /// becomes Down, and any other value falls to Up.
        /// </summary>
        private static InputState TouchState(MotionEventActions state)
        {
            switch (state)
            {
                case MotionEventActions.Down:
                case MotionEventActions.PointerDown:
                    return InputState.Pressing;
                case MotionEventActions.Cancel:
                case MotionEventActions.PointerUp:
                case MotionEventActions.Up:
                case MotionEventActions.Outside:
                    return InputState.Releasing;
                case MotionEventActions.Move:
                    return InputState.Down;
                default:
                    return InputState.Up;
            }
        }

        /// <summary>
        /// Gets a value indicating whether MonoDroidTouch is connected. 
        /// </summary>
        public override bool IsConnected
        {
            get { return true; }
        }


        /// <summary>
        /// One slot per Android pointer id; the structs are changed in place through the array.
        /// </summary>
        private NativeTouch[] lastTouches = new NativeTouch[10];


        /// <summary>
        /// Constructs a MonoDroidTouch
        /// </summary>
        public MonoDroidTouch()
        {
            MonoDroidWindow.TouchEvent += this.OnTouchEvent;
        }

        private bool OnTouchEvent(MotionEvent e)
        {
            for (int p = 0; p < e.PointerCount; p++)
            {
                int id = e.GetPointerId(p);
                // Only the pointer at ActionIndex takes the masked action; every other pointer
                // takes the raw Action value, which TouchState treats as Up when it matches none
                // of its cases.
                MotionEventActions action = e.ActionIndex == p ? e.ActionMasked : e.Action;
                // The event's history size is stored as the tap count, and the event time as the
                // time stamp.
                this.lastTouches[id].SetData(TouchState(action), e.HistorySize, e.EventTime, 
                                             e.GetX(p) * (Settings.Resolution.Width / Settings.MaxResolution.Width),
                                             e.GetY(p) * (Settings.Resolution.Height / Settings.MaxResolution.Height));
            }
            // Every touch event is reported as handled.
            return true;
        }


        /// <summary>
        /// Updates the touch device.
        /// </summary>
        protected override void Update()
        {
            // Active touches are packed from index 0 in slot order, so a touch's index in Touches
            // can differ from its pointer id, which is passed along.
            this.ActiveTouches = 0;
            this.UpdateAndResetTouchStates();

            for (int id = 0; id < TouchCount; id++)
            {
                NativeTouch data = this.lastTouches[id];
                if (data.Active)
                {
                    this.Touches[this.ActiveTouches++].Set(
                        id,
                        Screen.ToQuadraticSpace(data.Position),
                        data.State,
                        data.State == InputState.Pressing,
                        data.TapCount,
                        data.TimeStampMs);
                }
            }

            // Released slots are freed only after the base handling, so a release is reported for
            // exactly one frame.
            this.HandleStatesAndGestures();

            for (int id = 0; id < TouchCount; id++)
            {
                if (this.lastTouches[id].State == InputState.Releasing)
                {
                    this.lastTouches[id].Active = false;
                }
            }
        }

        
        /// <summary>
        /// Holds the latest raw data of one pointer. SetData drops a repeated release, keeps a Down
        /// touch from going back to Pressing, and ignores Up unless the touch is Releasing.
        /// </summary>
        private struct NativeTouch
        {
            /// <summary>
            /// This functions sets all data in NativeTouch.
            /// </summary>
            /// <param name="setState">State, range: enum InputState [0, 3]</param>
            /// <param name="setTapCount">TapCount, range: {0, inf>.</param>
            /// <param name="setTimeStampMs">Time stamp, range: {0, inf>.</param>
            /// <param name="posX">x-position, range: {0, inf>.</param>
            /// <param name="posY">y-position, range: {0, inf>.</param>
            public void SetData(InputState setState, int setTapCount, long setTimeStampMs, float posX, float posY)
            {
                // A position beyond the display size counts as a release, so a pointer leaving the
                // screen ends its touch.
                if (posX > MonoDroidActivity.DisplaySize.Width || posY > MonoDroidActivity.DisplaySize.Height)
                {
                    setState = InputState.Releasing;
                }

                // A touch already Releasing, or in a state ordered below it, ignores another
                // release, leaving its position and time unchanged.
                if (this.State <= InputState.Releasing && setState == InputState.Releasing)
                {
                    return;
                }
                
                this.Position.X = posX;
                this.Position.Y = posY;
                this.Active = true;
                this.TapCount = setTapCount;
                this.TimeStampMs = setTimeStampMs;

                // Position and time are updated before these checks, so an ignored state change
                // still moves the touch.
                if (this.State != InputState.Releasing && setState == InputState.Up)
                {
                    return;
                }
                
                if (this.State == InputState.Down && setState == InputState.Pressing)
                {
                    return;
                }
                
                this.State = setState;
            }

            public InputState State;
            public Point Position;
            public int TapCount;
            public long TimeStampMs;
            public bool Active;
        }
    }
}
