/*
 * Each frame, turns raw input from whichever device is active into a list of InputCommand objects
 * and passes it to Root.HandleInputCommands. A lazily created singleton keeps the last press
 * position and a drag flag across frames, so touch and mouse input becomes Pressed, Move,
 * DragStart, Drag, DragReleased and Released commands. Gamepad sticks, triggers and buttons are
 * all reported with the GamePadReleased state, and their direction or value is carried in
 * Position. Run does nothing until Root is set and both IsEnabled and Enable are true.
 */
using System.Collections.Generic;

using BralaVan.Dynamic;
using Delta.InputSystem;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.InputSystem.Devices;
using Delta.Utilities.Datatypes;
using Delta.UserInterface.Controls;

namespace Delta.UserInterface.Commands
{
    public class CommandManager : DynamicModule
    {
        private const int MinValidTouchId = 0;

        /// <summary>
        /// Rebuilt from scratch on every Run; the same list instance is handed to Root each frame.
        /// </summary>
        private List<InputCommand> currentCommands;
		
		private static CommandManager instance;
        /// <summary>
        /// Receives each frame's commands; while it is null, Run returns without doing anything.
        /// </summary>
        internal BaseControl Root;

        /// <summary>
        /// Set when a DragStart is emitted and cleared by the next release. One flag is shared by
        /// all touches and the mouse, so the first release seen while it is set becomes
        /// DragReleased, whichever touch it came from.
        /// </summary>
        private bool inDragMode;
        /// <summary>
        /// Position of the most recent Pressed command and the reference point for drag detection;
        /// if several touches are pressed in the same frame, the last one processed wins.
        /// </summary>
        private Point pressedPosition;

        public Dictionary<GamePadButton, BaseControl> GamePadControlMapping;
        
        /// <summary>
        /// Created on first access; the constructor is private, so this property is the only way to
        /// get the manager.
        /// </summary>
        public static CommandManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CommandManager();
                }

                return instance;
            }
        }

        public override ModuleRunType ModuleRunType
        {
            get
            {
                return ModuleRunType.ARM;
            }
        }

        /// <summary>
        /// A second on/off switch, separate from the module's IsEnabled; both must be true for Run
        /// to produce commands. It starts out true.
        /// </summary>
        public bool Enable { get; set; }

        private CommandManager()
            : base("CommandManger", typeof(Input))
        {
            currentCommands = new List<InputCommand>();
            Enable = true;
            GamePadControlMapping = new Dictionary<GamePadButton, BaseControl>();
        }

        public override void Run()
        {
            // Both early exits leave currentCommands holding last frame's list and skip the call
            // to Root.
            if (!IsEnabled)
            {
                return;
            }

            if (Root == null ||
                Enable == false)
            {
                return;
            }

            // Cleared before building, so commands never carry over from one frame to the next.
            currentCommands.Clear();

            // Only the active device is read; the other devices are ignored for this frame.
            if (Input.ActiveDevice == DeviceType.Touch)
            {
                var touch = Input.Touch;

                // One touch can yield up to three commands in a frame, added in the order press,
                // release, then movement.
                foreach (TouchData touchData in touch.ActiveButtons)
                {
                    if (touchData.InputState == Delta.InputSystem.InputState.Pressed)
                    {
                        InputCommand pressedCommand = new InputCommand(touchData, InputState.Pressed);
                        // Storing the press position here is what later frames compare against to
                        // decide whether motion has become a drag.
                        pressedPosition = pressedCommand.Position;
                        currentCommands.Add(pressedCommand);
                    }

                    if (touchData.InputState == Delta.InputSystem.InputState.Released)
                    {
                        // A release ends any drag in progress, and it is reported as DragReleased
                        // instead of Released.
                        if (inDragMode)
                        {
                            InputCommand releasedCommand = new InputCommand(touchData, InputState.DragReleased);
                            currentCommands.Add(releasedCommand);
                            inDragMode = false;
                        }
                        else
                        {
                            InputCommand releasedCommand = new InputCommand(touchData, InputState.Released);
                            currentCommands.Add(releasedCommand);
                        }
                    }

                    // Movement is only reported when the touch position changed since the last
                    // frame.
                    if (touchData.Position != touchData.LastFramePosition)
                    {
                        // Built up front but added only in the branches that report a plain move;
                        // a Drag or DragStart replaces it.
                        InputCommand moveCommand = new InputCommand(touchData, InputState.Move);

                        // While held down, motion either continues a drag, starts one, or stays a
                        // plain move.
                        if (touchData.InputState == Delta.InputSystem.InputState.Down)
                        {
                            if (inDragMode)
                            {
                                InputCommand dragCommand = new InputCommand(touchData, InputState.Drag);
                                currentCommands.Add(dragCommand);
                            }
                            else
                            {
                                // Motion stays a Move until the position no longer NearlyEquals
                                // the press position within 0.025; the first frame beyond that
                                // emits DragStart instead of Move and enters drag mode.
                                bool nearlyEqual = touchData.Position.NearlyEquals(this.pressedPosition, 0.025f);

                                if (nearlyEqual == false)
                                {
                                    InputCommand dragStartCommand = new InputCommand(touchData, InputState.DragStart);
                                    currentCommands.Add(dragStartCommand);
                                    inDragMode = true;
                                }
                                else
                                {
                                    currentCommands.Add(moveCommand);
                                }
                            }
                        }
                        else
                        {
                            // In any state other than Down, including the frame of a press or
                            // release, a position change is a plain Move.
                            currentCommands.Add(moveCommand);
                        }
                    }
                }
            }
            else if (Input.ActiveDevice == DeviceType.Mouse)
            {
                // Mirrors the touch path for the left button only, so at most one press, one
                // release and one movement command are produced per frame.
                var mouse = Input.Mouse;

                if (mouse.GetState(MouseButton.Left) == Delta.InputSystem.InputState.Pressed)
                {
                    InputCommand pressedCommand = new InputCommand(mouse, InputState.Pressed);
                    pressedPosition = pressedCommand.Position;
                    currentCommands.Add(pressedCommand);
                }

                if (mouse.GetState(MouseButton.Left) == Delta.InputSystem.InputState.Released)
                {
                    if (inDragMode)
                    {
                        InputCommand releasedCommand = new InputCommand(mouse, InputState.DragReleased);
                        currentCommands.Add(releasedCommand);
                        inDragMode = false;
                    }
                    else
                    {
                        InputCommand releasedCommand = new InputCommand(mouse, InputState.Released);
                        currentCommands.Add(releasedCommand);
                    }
                }

                if (mouse.Position != mouse.LastFramePosition)
                {
                    InputCommand moveCommand = new InputCommand(mouse, InputState.Move);

                    if (mouse.GetState(MouseButton.Left) == Delta.InputSystem.InputState.Down)
                    {
                        if (inDragMode)
                        {
                            InputCommand dragCommand = new InputCommand(mouse, InputState.Drag);
                            currentCommands.Add(dragCommand);
                        }
                        else
                        {
                            // Same 0.025 threshold against the stored press position as for touch.
                            if (mouse.Position.NearlyEquals(this.pressedPosition, 0.025f) == false)
                            {
                                InputCommand dragStartCommand = new InputCommand(mouse, InputState.DragStart);
                                currentCommands.Add(dragStartCommand);
                                inDragMode = true;
                            }
                            else
                            {
                                currentCommands.Add(moveCommand);
                            }
                        }
                    }
                    else
                    {
                        currentCommands.Add(moveCommand);
                    }
                }
            }

            else if (Input.ActiveDevice == DeviceType.GamePad)
            {
                var gamepad = Input.GamePad;

                // Each stick is forwarded with its raw position whenever it is away from zero.
                // Every gamepad command uses the GamePadReleased state, and the button value is
                // what tells them apart.
                Point posLeft = gamepad.GetStickPosition(GamePadStick.Left);

                if (posLeft != Point.Zero)
                {
                    InputCommand leftStickCommand = new InputCommand(gamepad, GamePadButton.StickLeft, InputState.GamePadReleased);
                    leftStickCommand.Position = posLeft;
                    currentCommands.Add(leftStickCommand);
                }

                Point posRight = gamepad.GetStickPosition(GamePadStick.Right);

                if (posRight != Point.Zero)
                {
                    InputCommand rightStickCommand = new InputCommand(gamepad, GamePadButton.StickRight, InputState.GamePadReleased);
                    rightStickCommand.Position = posRight;
                    currentCommands.Add(rightStickCommand);
                }

                float leftTrigger = gamepad.GetTriggerValue(GamePadTrigger.Left);

                if (leftTrigger != 0)
                {
                    InputCommand leftTriggerCommand = new InputCommand(gamepad, GamePadButton.L2, InputState.GamePadReleased);
                    // Trigger values are packed differently: the left trigger goes in X and the
                    // right trigger in Y, the other axis being 0.
                    leftTriggerCommand.Position = new Point(leftTrigger, 0);
                    currentCommands.Add(leftTriggerCommand);
                }

                float rigthTrigger = gamepad.GetTriggerValue(GamePadTrigger.Right);

                if (rigthTrigger != 0)
                {
                    InputCommand rightTriggerCommand = new InputCommand(gamepad, GamePadButton.R2, InputState.GamePadReleased);
                    rightTriggerCommand.Position = new Point(0, rigthTrigger);
                    currentCommands.Add(rightTriggerCommand);
                }

                //  Dpad

                if (gamepad.GetState(GamePadButton.Dpad_Left) == Delta.InputSystem.InputState.Released)
                {
                    // D-pad buttons fire once, on release, with a unit direction: left (-1, 0),
                    // right (1, 0), up (0, 1), down (0, -1).
                    InputCommand dpadLeft = new InputCommand(gamepad, GamePadButton.Dpad_Left, InputState.GamePadReleased);
                    dpadLeft.Position = new Point(-1, 0);
                    currentCommands.Add(dpadLeft);
                }

                if (gamepad.GetState(GamePadButton.Dpad_Right) == Delta.InputSystem.InputState.Released)
                {
                    InputCommand dpadRight = new InputCommand(gamepad, GamePadButton.Dpad_Right, InputState.GamePadReleased);
                    dpadRight.Position = new Point(1, 0);
                    currentCommands.Add(dpadRight);
                }

                if (gamepad.GetState(GamePadButton.Dpad_Up) == Delta.InputSystem.InputState.Released)
                {
                    InputCommand dpadUp = new InputCommand(gamepad, GamePadButton.Dpad_Up, InputState.GamePadReleased);
                    dpadUp.Position = new Point(0, 1);
                    currentCommands.Add(dpadUp);
                }

                if (gamepad.GetState(GamePadButton.Dpad_Down) == Delta.InputSystem.InputState.Released)
                {
                    InputCommand dpadDown = new InputCommand(gamepad, GamePadButton.Dpad_Down, InputState.GamePadReleased);
                    dpadDown.Position = new Point(0, -1);
                    currentCommands.Add(dpadDown);
                }

                if (gamepad.GetState(GamePadButton.StickLeft) == Delta.InputSystem.InputState.Released)
                {
                    // Releasing the left stick button is reported with GamePadButton.Back, not
                    // StickLeft, and carries no Position.
                    InputCommand leftStickButton = new InputCommand(gamepad, GamePadButton.Back, InputState.GamePadReleased);
                    currentCommands.Add(leftStickButton);
                }

                //  Four Buttons

                if (gamepad.GetState(GamePadButton.A) == Delta.InputSystem.InputState.Released)
                {
                    // Face buttons carry no Position; only the button value identifies them.
                    InputCommand buttonA = new InputCommand(gamepad, GamePadButton.A, InputState.GamePadReleased);
                    currentCommands.Add(buttonA);
                }

                if (gamepad.GetState(GamePadButton.B) == Delta.InputSystem.InputState.Released)
                {
                    InputCommand buttonB = new InputCommand(gamepad, GamePadButton.B, InputState.GamePadReleased);
                    currentCommands.Add(buttonB);
                }

                if (gamepad.GetState(GamePadButton.Y) == Delta.InputSystem.InputState.Released)
                {
                    InputCommand buttonY = new InputCommand(gamepad, GamePadButton.Y, InputState.GamePadReleased);
                    currentCommands.Add(buttonY);
                }

                if (gamepad.GetState(GamePadButton.X) == Delta.InputSystem.InputState.Released)
                {
                    InputCommand buttonX = new InputCommand(gamepad, GamePadButton.X, InputState.GamePadReleased);
                    currentCommands.Add(buttonX);
                }

                //  Two Shoulder Buttons

                if (gamepad.GetState(GamePadButton.RS) == Delta.InputSystem.InputState.Released)
                {
                    // RS and LS are checked separately from the stick movement above and report
                    // only their release.
                    InputCommand rightStickButton = new InputCommand(gamepad, GamePadButton.RS, InputState.GamePadReleased);
                    currentCommands.Add(rightStickButton);
                }

                if (gamepad.GetState(GamePadButton.LS) == Delta.InputSystem.InputState.Released)
                {
                    InputCommand leftStickButton = new InputCommand(gamepad, GamePadButton.LS, InputState.GamePadReleased);
                    currentCommands.Add(leftStickButton);
                }

                if (gamepad.GetState(GamePadButton.Start) == Delta.InputSystem.InputState.Released)
                {
                    // Start and Select also fire only on release, with no Position.
                    InputCommand leftStickButton = new InputCommand(gamepad, GamePadButton.Start, InputState.GamePadReleased);
                    currentCommands.Add(leftStickButton);
                }

                if (gamepad.GetState(GamePadButton.Select) == Delta.InputSystem.InputState.Released)
                {
                    InputCommand rightStickButton = new InputCommand(gamepad, GamePadButton.Select, InputState.GamePadReleased);
                    currentCommands.Add(rightStickButton);
                }
            }

            // Called even when the list is empty, so Root is invoked every frame while it is set
            // and both switches are on.
            Root.HandleInputCommands(currentCommands);
        }
    }
}
