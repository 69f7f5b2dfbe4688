using Delta.InputSystem.Devices;
using Delta.Utilities.Datatypes;

namespace Delta.InputSystem.MonoDroid
{
    /// <summary>
    /// Emulates a mouse from touch; it reports itself as not connected but still copies position
    /// and button states every update.
    /// </summary>
    internal class MonoDroidMouse : BaseMouse
    {
        /// <summary>
        /// Gets a value indicating whether mouse is connected.
        /// Always false on this platform.
        /// </summary>
        public override bool IsConnected
        {
            get { return false; }
        }


        /// <summary>
        /// Slot is the offset from MouseButtonFirst, so only mouse buttons may be passed.
        /// </summary>
        private void UpdateButton(InputButton mouseButton, InputState copyState)
        {
            int slotId = (int)(mouseButton - InputButton.MouseButtonFirst);
            this.buttons[slotId] = copyState;
        }

        /// <summary>
        /// Does nothing useful
        /// </summary>
        protected override void SetPosition(Point newPixelPosition)
        {
        }

        /// <summary>
        /// Updates all things connected to the MonoDroidMouse.
        /// </summary>
        protected override void Update()
        {
            this.lastFrameMousePosition = this.mousePosition;
            this.mousePosition = Input.Touch.Position;
            // Movement is the difference between this and the previous frame's touch position,
            // e.g. from (10,5) to (13,9) gives (3,4).
            this.mouseMovement = this.mousePosition - this.lastFrameMousePosition;

            // Buttons 0 to 2 are left, middle and right, taken directly from the touch device's
            // states.
            this.buttons[0] = Input.Touch.GetState(InputButton.MouseLeftButton);
            this.buttons[1] = Input.Touch.GetState(InputButton.MouseMiddleButton);
            this.buttons[2] = Input.Touch.GetState(InputButton.MouseRightButton);
        }
    }
}
