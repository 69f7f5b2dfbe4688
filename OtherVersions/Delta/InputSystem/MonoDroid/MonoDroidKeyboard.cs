using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

using BralaVan;
using Delta.InputSystem.Devices;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Helpers;

namespace Delta.InputSystem.MonoDroid
{
    /// <summary>
    /// Keyboard fed by activity key events; also collects typed characters and backspaces for
    /// HandleInput.
    /// </summary>
    internal class MonoDroidKeyboard : BaseKeyboard
    {
        /// <summary>
        /// Gets a value indicating whether keyboard is connected.
        /// </summary>
        public override bool IsConnected
        {
            // Also connected while the soft keyboard is thought to be visible, regardless of the
            // timeout.
            get { return (this.isSoftKeyboardVisible || Time.Milliseconds - this.lastInputTime < MonoDroidKeyboard.InputTimeoutMs); }
        }


        private const int InputTimeoutMs = 5000;

        private List<KeyboardEventData> downKeys = new List<KeyboardEventData>();
        private List<KeyboardEventData> upKeys = new List<KeyboardEventData>();
        private List<InputButton> buttonsToUpdate = new List<InputButton>();
        private long lastInputTime = Time.Milliseconds;
        private bool isSoftKeyboardVisible = false; // Can not be trusted, can be out of sync if turned out by user
        private string inputTextBuffer = "";
        private int numberOfTimesBackspaceWasDown = 0;


        /// <summary>
        /// Appends one character for a printing key, preferring its display label and falling back
        /// to the keycode's name.
        /// </summary>
        private static void AddPrintableCharFromKey(ref string inputText, KeyboardEventData data, bool shiftIsPressed)
        {
            if (!data.IsPrintingKey)
            {
                // Does not store characters for non printing keys (like backspace, delete, shift etc.)
                return;
            }

            if (data.DisplayLabel != '\0')
            {
                // Append character from DisplayLabel.
                inputText += shiftIsPressed ? StringHelper.ToUpper(data.DisplayLabel) : StringHelper.ToLower(data.DisplayLabel);
            }
            else
            {
                // Append character as string.
                inputText += shiftIsPressed ? data.Key.ToString().ToUpper() : data.Key.ToString().ToLower();
            }
        }


        /// <summary>
        /// Constructs a MonoDroidKeyboard
        /// </summary>
        public MonoDroidKeyboard()
        {
            MonoDroidActivity.KeyboardKeyDown += this.HandleKeyDown;
            MonoDroidActivity.KeyboardKeyUp += this.HandleKeyUp;
        }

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
        /// Handle inputted text from keyboard.
        /// IMPORTANT: inputText will differ very much between different devices and is pretty uncertain. 
        /// </summary>
        /// <param name="inputText">Reference to the text to handle, note that it might now be a string.Empty, use cursorIndex.</param>
        /// <param name="cursorIndex">The position of the cursor in the string</param>
        /// <param name="isPasswordText">Whether the string should be showed like a password.</param>
        public override void HandleInput(ref string inputText, int cursorIndex, bool isPasswordText)
        {
            // Text typed since the last call is inserted at the cursor once, then the buffer is
            // emptied.
            if (this.inputTextBuffer.Length > 0)
            {
                inputText = inputText.Insert(cursorIndex, this.inputTextBuffer);
                this.inputTextBuffer = "";
            }

            // Backspaces are applied only when they fit before the cursor, e.g. cursor 5 and 2
            // backspaces removes indices 3 and 4; more backspaces than characters removes nothing.
            if (this.numberOfTimesBackspaceWasDown > 0 && this.numberOfTimesBackspaceWasDown <= cursorIndex)
            {
                inputText = inputText.Remove(cursorIndex - this.numberOfTimesBackspaceWasDown, this.numberOfTimesBackspaceWasDown);
            }

            if (this.GetState(InputButton.Enter) == InputState.Releasing)
            {
                // Workaround: Handle enter editor action with enter key until better workaround is found
                inputText += '\n';
            }

            // Only the displayed copy is masked; inputText keeps the real characters.
            string newText = inputText;
            if (isPasswordText)
            {
                // Change all chars to * when inputing passwords
                string passwordText = "";
                for (int i = 0; i < newText.Length; i++)
                {
                    passwordText += "*";
                }
                newText = passwordText;
            }

            // Run on the MainThread - synced thread
            MonoDroidActivity.Current.RunOnUiThread(() =>
            {
                MonoDroidActivity.TextboxView.Text = newText; 
            });
        }

        private void UpdateButton(InputState newState, InputButton keyboardButton)
        {
            if (keyboardButton == InputButton.None)
            {
                return;
            }

            // Keyboard slots are the InputButton value itself, unlike the game pad offset.
            int slotId = (int)keyboardButton;
            InputState oldState = this.keys[slotId];

            if (newState == InputState.Pressing || newState == InputState.Down)
            {
                if (oldState >= InputState.Pressing)
                {
                    this.keys[slotId] = InputState.Down;
                    this.HasData = true;
                }
                else
                {
                    this.keys[slotId] = InputState.Pressing;
                    this.HasData = true;
                }
            }
            else
            {
                // If was down then "just released", else "released".
                if (oldState >= InputState.Pressing)
                {
                    this.keys[slotId] = InputState.Releasing;
                    this.HasData = true;
                }
                else
                {
                    this.keys[slotId] = InputState.Up;

                    if (!this.HasData)
                    {
                        this.HasData = (oldState != InputState.Up);
                    }
                }
            }
        }

        /// <summary>
        /// Converts Android keycodes to InputButton values by range first, then by name.
        /// </summary>
        private InputButton GetKeyboardButton(KeyboardEventData data)
        {
            int keycode = (int)data.Key;

            // Keys A to Z
            if (keycode >= 29 && keycode <= 54)
            {
                // Android A to Z are 29 to 54, so e.g. 31 maps to 67.
                return (InputButton)(keycode - 29 + 65); // 65 is index of A in our InputButtons
            }

            // Keys 0 to 9 (alphanumeric keys)
            if (keycode >= 7 && keycode <= 16)
            {
                return (InputButton)(keycode - 7 + 96); // 96 is index of 0 in our InputButtons
            }

            // Keys NP0 to NP9 (numpad keys)
            if (keycode >= 144 && keycode <= 153)
            {
                // Numpad digits share the same buttons as the top row digits.
                return (InputButton)(keycode - 144 + 96); // 96 is index of 0 in our InputButtons
            }

            // Function keys F1 to F12
            if (keycode >= 131 && keycode <= 142)
            {
                return (InputButton)(keycode - 131 + 112); // 112 is index of F1 in our InputButtons
            }

            switch (data.Key)
            {
                case Keycode.Unknown: return InputButton.None;

                case Keycode.Del: return InputButton.Back;
                case Keycode.Space: return InputButton.Space;
                case Keycode.ShiftLeft:
                case Keycode.ShiftRight: return InputButton.Shift;
                case Keycode.AltLeft:
                case Keycode.AltRight: return InputButton.Alt;
                case Keycode.CtrlLeft:
                case Keycode.CtrlRight: return InputButton.Ctrl;
                case Keycode.Tab: return InputButton.Tab;
                case Keycode.DpadCenter: return InputButton.Enter;

                case Keycode.DpadUp: return InputButton.ArrowUp;
                case Keycode.DpadDown: return InputButton.ArrowDown;
                case Keycode.DpadRight: return InputButton.ArrowRight;
                case Keycode.DpadLeft: return InputButton.ArrowLeft;

                case Keycode.MetaLeft:
                case Keycode.MetaRight: return InputButton.Meta;
                case Keycode.Semicolon: return InputButton.Colon;

                case Keycode.ZenkakuHankaku: return InputButton.SpecialHalfSized;
                case Keycode.Henkan: return InputButton.SpecialConvert;
                case Keycode.Muhenkan: return InputButton.SpecialNonConvert;

                // Unlisted keys are looked up by keycode name.
                default: return StringHelper.Determine<InputButton>(data.Key.ToString());
            }
        }

        protected override void Update()
        {
            if (!this.IsConnected)
            {
                return;
            }

            // Reset here because HandleInput runs between updates and reads the count from the
            // latest update.
            this.numberOfTimesBackspaceWasDown = 0;

            // Handle all indata.
            KeyboardEventData[] keysDown;
            KeyboardEventData[] keysUp;
            InputButton button;
            InputState currentState;
            this.buttonsToUpdate.Clear();

            // Starts at 1 to skip None.
            for (int i = 1; i < (int)InputButton.KeyboardButtonCount; i++)
            {
                this.buttonsToUpdate.Add((InputButton)i);
            }
            
            if (this.downKeys.Count > 0)
            {
                keysDown = this.downKeys.ToArray();
                this.downKeys.Clear();

                // Shift pressed or not - used in push print method
                bool shiftIsPressed = this.GetState(InputButton.Shift) >= InputState.Pressing;
                // Shift applies to every character in this frame's batch if shift is held or any
                // shift went down in it.
                foreach (KeyboardEventData key in keysDown)
                {
                    if (key.Key == Keycode.ShiftLeft || key.Key == Keycode.ShiftRight)
                    {
                        shiftIsPressed = true;
                        break;
                    }
                }

                // Determine button and update it
                foreach (KeyboardEventData key in keysDown)
                {
                    button = this.GetKeyboardButton(key);
                    this.buttonsToUpdate.Remove(button);
                    currentState = this.GetState(button);
                    this.UpdateButton(currentState == InputState.Pressing ? InputState.Down : InputState.Pressing, button);

                    // Del is counted as a backspace instead of being added as text.
                    if (key.Key == Keycode.Del)
                    {
                        this.numberOfTimesBackspaceWasDown++;
                    }
                    else
                    {
                        MonoDroidKeyboard.AddPrintableCharFromKey(ref this.inputTextBuffer, key, shiftIsPressed);
                    }
                }
            }

            if (this.upKeys.Count > 0)
            {
                keysUp = this.upKeys.ToArray();
                this.upKeys.Clear();

                // Determine button and update it
                foreach (KeyboardEventData key in keysUp)
                {
                    button = this.GetKeyboardButton(key);
                    this.buttonsToUpdate.Remove(button);
                    this.UpdateButton(InputState.Releasing, button);
                }
            }

            foreach (var btn in this.buttonsToUpdate)
            {
                this.UpdateButton(this.GetState(btn) >= InputState.Pressing ? InputState.Down : InputState.Up, btn);
            }

            base.Update();
        }

        /// <summary>
        /// The visible flag can fall out of sync if the user closes the keyboard, making later
        /// calls return early.
        /// </summary>
        public override void ShowOnScreenKeyboard()
        {
            if (this.isSoftKeyboardVisible)
            {
                return;
            }

            this.isSoftKeyboardVisible = true;

            var inputMethodManager = (InputMethodManager) MonoDroidActivity.Current.GetSystemService(Context.InputMethodService);
            // Forced toggle; calling it again would hide the keyboard, which the visible flag
            // guards against.
            inputMethodManager.ToggleSoftInput(ShowSoftInputFlags.Forced, 0);

            MonoDroidActivity.Current.RunOnUiThread(() => 
            {
                MonoDroidActivity.TemporaryHideAdmob();

                MonoDroidActivity.TextboxView.Visibility = ViewStates.Visible;
                MonoDroidActivity.SecondTextboxView.Visibility = ViewStates.Visible;
            });
        }

        public override void HideOnScreenKeyboard()
        {
            if (!this.isSoftKeyboardVisible)
            {
                return;
            }

            this.isSoftKeyboardVisible = false;

            var inputMethodManager = (InputMethodManager) MonoDroidActivity.Current.GetSystemService(Context.InputMethodService);
            // Hides using the game view's window token.
            inputMethodManager.HideSoftInputFromWindow(MonoDroidActivity.OurGameView.WindowToken, 0);
            
            MonoDroidActivity.Current.RunOnUiThread(() =>
            {
                MonoDroidActivity.TextboxView.Visibility = ViewStates.Invisible;
                MonoDroidActivity.SecondTextboxView.Visibility = ViewStates.Invisible;

                MonoDroidActivity.RestoreAdmobVisibility();
            });
        }
    }
}
