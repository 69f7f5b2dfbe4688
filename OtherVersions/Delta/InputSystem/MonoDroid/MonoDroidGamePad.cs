/*
 * Turns the activity's game pad events into per-frame button states, stick positions and trigger
 * values. The event handlers only store the latest stick and trigger values, queue key downs and
 * ups, and stamp the time of the last input. Update then drains both queues once per frame, moving
 * each button through Pressing, Down, Releasing and Up. The pad counts as connected only while
 * input has arrived within the timeout, and Update does nothing while it is not connected.
 */
using System;
using System.Collections.Generic;

using Android.Views;

using BralaVan;
using Delta.InputSystem.Devices;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;

namespace Delta.InputSystem.MonoDroid
{
    internal class MonoDroidGamePad : BaseGamePad
    {
        /// <summary>
        /// Gets a value indicating whether game pad is connected.
        /// </summary>
        public override bool IsConnected
        {
            // Connected means some stick or key event arrived less than InputTimeoutMs (5000 ms)
            // ago, e.g. last input at 10000 and now 14999 gives true, at 15000 gives false.
            get { return (Time.Milliseconds - lastInputTime < MonoDroidGamePad.InputTimeoutMs); }
        }


        private const int InputTimeoutMs = 5000;

        private Point thumbLeft = new Point();
        private Point thumbRight = new Point();
        private float triggerLeft = 0;
        private float triggerRight = 0;
        private List<KeyboardEventData> downKeys = new List<KeyboardEventData>();
        private List<KeyboardEventData> upKeys = new List<KeyboardEventData>();
        private List<InputButton> buttonsToUpdate = new List<InputButton>();
        /// <summary>
        /// Starting at construction time makes the pad report as connected for its first five
        /// seconds even before any event arrives.
        /// </summary>
        private long lastInputTime = Time.Milliseconds;


        /// <summary>
        /// Constructs a Gamepad.
        /// </summary>
        public MonoDroidGamePad()
        {
            MonoDroidActivity.GamePadSticks += this.HandleSticks;
            MonoDroidActivity.GamePadKeyDown += this.HandleKeyDown;
            MonoDroidActivity.GamePadKeyUp += this.HandleKeyUp;
        }


        /// <summary>
        /// Only the newest stick and trigger values are kept; several events within one frame
        /// overwrite each other, and Update copies whatever is stored last.
        /// </summary>
        private void HandleSticks(Point setThumbLeft, Point setThumbRight, float setTriggerLeft, float setTriggerRight)
        {
            this.thumbLeft = setThumbLeft;
            this.thumbRight = setThumbRight;
            this.triggerLeft = setTriggerLeft;
            this.triggerRight = setTriggerRight;
            this.lastInputTime = Time.Milliseconds;
        }

        /// <summary>
        /// Key events are only queued here and turned into button states in Update, so a press is
        /// seen on the next frame.
        /// </summary>
        private void HandleKeyDown(KeyboardEventData key)
        {
            this.downKeys.Add(key);
            this.lastInputTime = Time.Milliseconds;
        }

        private void HandleKeyUp(KeyboardEventData key)
        {
            this.upKeys.Add(key);
            this.lastInputTime = Time.Milliseconds;
        }

        /// <summary>
        /// Changes the vibrating power of the Gamepad.
        /// Ignored on this platform.
        /// </summary>
        /// <param name="setLeftRumble">The vibrating power of the left motor. Range {0f, 1f}.</param>
        /// <param name="setRightRumble">The vibrating power of the right motor. Range {0f, 1f}.</param>
        public override void Rumble(float setLeftRumble, float setRightRumble)
        {
            // Do nothing
        }

        /// <summary>
        /// Applies one transition to a button's slot, found as its offset from GamePadButtonFirst.
        /// A Pressing request yields Pressing from a released state and Down from Pressing or Down;
        /// any other request yields Releasing from Pressing or Down and Up otherwise.
        /// </summary>
        private void UpdateButton(InputState newState, InputButton gamePadButton)
        {
            if (gamePadButton == InputButton.None)
            {
                // Keycodes that GetGamePadbutton does not know map to None and are dropped here,
                // before the slot index is computed.
                return;
            }

            int slotId = (int)(gamePadButton - InputButton.GamePadButtonFirst);
            InputState oldState = this.buttons[slotId];

            if (newState == InputState.Pressing)
            {
                if (oldState >= InputState.Pressing)
                {
                    this.buttons[slotId] = InputState.Down;
                    this.HasData = true;
                }
                else
                {
                    this.buttons[slotId] = InputState.Pressing;
                    this.HasData = true;
                }
            }
            else
            {
                // If was down then "just released", else "released".
                if (oldState >= InputState.Pressing)
                {
                    this.buttons[slotId] = InputState.Releasing;
                    this.HasData = true;
                }
                else
                {
                    this.buttons[slotId] = InputState.Up;

                    // Once HasData is set it is not cleared here; a button already Up adds no
                    // data.
                    if (!this.HasData)
                    {
                        this.HasData = (oldState != InputState.Up);
                    }
                }
            }
        }
        
        /// <summary>
        /// Maps Android keycodes to game pad buttons; Select becomes Back, and any keycode not
        /// listed becomes None.
        /// </summary>
        private InputButton GetGamePadbutton(Keycode keycode)
        {
            InputButton button = InputButton.None;

            switch (keycode)
            {
                case Keycode.ButtonA:
                    button = InputButton.A;
                    break;
                case Keycode.ButtonB:
                    button = InputButton.B;
                    break;
                case Keycode.ButtonX:
                    button = InputButton.X;
                    break;
                case Keycode.ButtonY:
                    button = InputButton.Y;
                    break;
                case Keycode.ButtonStart:
                    button = InputButton.Start;
                    break;
                case Keycode.ButtonSelect:
                    button = InputButton.Back;
                    break;
                case Keycode.ButtonThumbl:
                    button = InputButton.LeftStickButton;
                    break;
                case Keycode.ButtonThumbr:
                    button = InputButton.RightStickButton;
                    break;
                case Keycode.DpadLeft:
                    button = InputButton.DPadLeft;
                    break;
                case Keycode.DpadRight:
                    button = InputButton.DPadRight;
                    break;
                case Keycode.DpadUp:
                    button = InputButton.DPadUp;
                    break;
                case Keycode.DpadDown:
                    button = InputButton.DPadDown;
                    break;
                case Keycode.ButtonR1:
                    button = InputButton.RightShoulder;
                    break;
                case Keycode.ButtonL1:
                    button = InputButton.LeftShoulder;
                    break;
                default:
                    break;
            }
            
            return button;
        }

        /// <summary>
        /// Update method of gamepad.
        /// </summary>
        protected override void Update()
        {
            // While disconnected, queued events and stick values stay unread and all button states
            // keep their last values.
            if (!this.IsConnected)
            {
                return;
            }

            this.LeftThumbStick = this.thumbLeft;
            this.RightThumbStick = this.thumbRight;
            this.LeftTrigger = this.triggerLeft;
            this.RightTrigger = this.triggerRight;

            // Handle all indata.
            KeyboardEventData[] keysDown;
            KeyboardEventData[] keysUp;
            InputButton button;
            // Starts from every game pad button; a held button not touched by an event this frame
            // stays Down at the end, any other is driven towards Up.
            this.buttonsToUpdate.Clear();

            // Every game pad button starts in the list; buttons touched by a queued event are
            // removed below so each gets exactly one transition from the queues or from the final
            // loop.
            for (int i = 0; i < (int)InputButton.GamePadButtonCount; i++)
            {
                this.buttonsToUpdate.Add((InputButton)(InputButton.GamePadButtonFirst + i));
            }

            if (this.downKeys.Count > 0)
            {
                // The queue is copied and emptied so each queued event is applied in exactly one
                // frame.
                keysDown = this.downKeys.ToArray();
                this.downKeys.Clear();

                foreach (KeyboardEventData key in keysDown)
                {
                    button = this.GetGamePadbutton(key.Key);
                    this.buttonsToUpdate.Remove(button);
                    // Example: A goes down in one frame and becomes Pressing; with no event in the
                    // next frame the final loop sends Pressing again and it becomes Down.
                    this.UpdateButton(InputState.Pressing, button);
                }
            }

            if (this.upKeys.Count > 0)
            {
                keysUp = this.upKeys.ToArray();
                this.upKeys.Clear();

                foreach (KeyboardEventData key in keysUp)
                {
                    button = this.GetGamePadbutton(key.Key);
                    this.buttonsToUpdate.Remove(button);
                    // A down and an up for the same button within one frame leave it Releasing
                    // after being Pressing, so the press is still seen.
                    this.UpdateButton(InputState.Releasing, button);
                }
            }

            foreach (var btn in this.buttonsToUpdate)
            {
                // Held buttons are re-requested as Pressing so they advance to Down; the rest get
                // Up, which turns a Releasing button into Up on the frame after its release.
                this.UpdateButton(this.GetState(btn) >= InputState.Pressing ? InputState.Pressing : InputState.Up, btn);
            }

            // The base update runs only after all button states for this frame are set.
            base.Update();
        }
    }
}
