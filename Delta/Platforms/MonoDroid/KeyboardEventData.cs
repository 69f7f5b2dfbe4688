/*
 * Holds one Android key event's key code, display label and printing flag in a mutable class, and
 * declares handler signatures for key events and for gamepad stick and trigger readings.
 */
using Android.Views;

namespace Delta.Platforms.MonoDroid {
    public class KeyboardEventData {
        public Keycode Key;
        public char DisplayLabel;
        public bool IsPrintingKey;

        #region Constructor(s)
        public KeyboardEventData() { }
        #endregion
    }

    public delegate void GamePadSticksDelegate(Utilities.Datatypes.Point thumbLeft, Utilities.Datatypes.Point thumbRight, float triggerLeft, float triggerRight);

    public delegate void KeyDelegate(KeyboardEventData data);
}
