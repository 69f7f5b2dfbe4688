/*
 * Turns per-device input commands into a state machine on each UI control, and into that control's
 * events. HandleInputCommands, run on a root control, picks for each command the control under the
 * previous and current positions. It uses instead the control held in the static focus or
 * press-capture maps, or a gamepad button mapping. TryHandleInput offers the command to that
 * control and then to its parents until one's OnHandleInputCommand accepts it. Accepting only sets
 * ControlState and records the command. Update then derives DrawState, advances the one-frame
 * states and raises Hovered, Down, Pressed, Released and DoubleClicked.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Delta.Graphics;
using Delta.InputSystem.interfaces;
using Delta.UserInterface.Base;
using Delta.UserInterface.Commands;
using Delta.UserInterface.Hooks;
using Delta.Utilities.Datatypes;
using BralaVan;
using Delta.Utilities;
using Delta.ContentSystem;

#endregion

namespace Delta.UserInterface.Controls {
/// <summary>
///     The basic control element.
/// </summary>
public abstract class BaseControl : BaseElement, IButton {
    #region Constructor/Destructor

    /// <summary>
    ///     Initializes a new instance of the <see cref="BaseControl" /> class.
    /// </summary>
    public BaseControl() : this(false) {
    }

    /// <summary>
    ///     Initializes a new instance of the <see cref="BaseControl" /> class.
    /// </summary>
    /// <param name="constructFromContent"><b>true</b> if it should constructed from content; otherwise, <b>false</b>.</param>
    public BaseControl(bool constructFromContent) : base(constructFromContent) {
        // Defaults: the control can become Active and does not keep focus after a press. It does
        // capture a press, so while pressed it keeps receiving that device's commands through
        // currentPressedControls, and drags over it are handled as moves. A zero timer and counter
        // leave the double-click detector idle.
        Selectable = true;
        KeepFocus = false;
        KeepPressedFocus = true;
        clickTimer = 0.0f;
        doubleClickCounter = 0;
    }

    #endregion

    #region Update/Draw Methods

    /// <summary>
    ///     Updates this instance.
    /// </summary>
    public override void Update() {
        // The focus and press-capture maps are static and shared by every control, so a root that
        // handles input clears them when it takes over the command manager's root. Otherwise they
        // could still route devices to controls of the previous root's tree.
        if (IsRoot && HandleInput && CommandManager.Instance.Root != this) {
            focusedControl.Clear();
            currentPressedControls.Clear();
            CommandManager.Instance.Root = this;
        }
        // The base update always runs; the state machine below runs only while the control is both
        // enabled and visible.
        base.Update();
        if (Enable && Visible) {
            // The double-click timer advances only while a first click is pending, measured in the
            // units of Time.TickDelta. Example: a release at 0 sets the counter to 1 and the timer
            // to 0. A second release at 0.25 finds 0.25 < 0.4, so the counter reaches 2 and
            // OnDoubleClicked fires. If the second release comes at 0.5 instead, the reset at 0.4
            // has already zeroed the counter, so that release starts a new sequence with the
            // counter at 1.
            if (doubleClickCounter > 0) {
                clickTimer += BralaVan.Time.TickDelta;
                if (clickTimer >= clickCycleTime) {
                    doubleClickCounter = 0;
                    clickTimer = 0.0f;
                }
            }
            // Entered and Released last one frame and become Hovered; Leaved and ReleasedOutside
            // become None. downEventTriggered makes OnDown fire once per press, while OnPressed
            // fires on every frame the state stays Pressed.
            switch (ControlState) {
                case ControlState.None:
                    DrawState = DrawState.Default;
                    downEventTriggered = false;
                    break;
                case ControlState.Entered:
                    DrawState = DrawState.Hovered;
                    // The entering frame already raises Hovered, and so does every later frame
                    // that stays Hovered.
                    ControlState = ControlState.Hovered;
                    OnHovered();
                    downEventTriggered = false;
                    break;
                case ControlState.Hovered:
                    DrawState = DrawState.Hovered;
                    OnHovered();
                    downEventTriggered = false;
                    break;
                case ControlState.Leaved:
                    DrawState = DrawState.Default;
                    ControlState = ControlState.None;
                    break;
                // OnPressed needs a recorded command for its position. If none was ever accepted,
                // as can happen when the state is set by other means, only OnDown fires.
                case ControlState.Pressed:
                    DrawState = DrawState.Pressed;
                    if (lastHandledCommand != null) {
                        OnPressed(lastHandledCommand.Position);
                    }
                    if (!downEventTriggered) {
                        OnDown();
                        downEventTriggered = true;
                    }
                    break;
                // PressLeaved keeps downEventTriggered set. A pointer that leaves while pressed
                // and comes back returns to Pressed without a second Down.
                case ControlState.PressLeaved:
                    DrawState = DrawState.Default;
                    break;
                // A release counts as a click only when a command was recorded. The counter rises
                // only if the timer is still inside the window, and the timer restarts at each
                // release.
                case ControlState.Released:
                    DrawState = DrawState.Hovered;
                    ControlState = ControlState.Hovered;
                    if (lastHandledCommand != null) {
                        OnReleased(lastHandledCommand.Position);
                        if (clickTimer < clickCycleTime) {
                            doubleClickCounter++;
                        }
                        clickTimer = 0.0f;
                        if (doubleClickCounter == 2) {
                            doubleClickCounter = 0;
                            OnDoubleClicked();
                        }
                    }
                    downEventTriggered = false;
                    break;
                case ControlState.ReleasedOutside:
                    DrawState = DrawState.Default;
                    ControlState = ControlState.None;
                    downEventTriggered = false;
                    break;
                default:
                    break;
            }
        } else {
            // Disabled or hidden controls draw as default, but their ControlState is left as it
            // is; the Visible setter resets it.
            DrawState = DrawState.Default;
        }
    }

    #endregion

    #region Properties
    #region Public

    /// <summary>
    ///     Gets the hovered event.
    /// </summary>
    /// <value>The hovered event.</value>
    public event ControlEvent Hovered {
        // Each add accessor here and on the events below skips a handler already in the invocation
        // list, so a handler is subscribed at most once. Remove uses normal delegate removal.
        add {
            if (!CheckEventInInvocationList(hovered, value)) {
                hovered += value;
            }
        }
        remove {
            hovered -= value;
        }
    }

    /// <summary>
    ///     Gets the down event.
    /// </summary>
    /// <value>The down event.</value>
    public event ControlEvent Down {
        add {
            if (!CheckEventInInvocationList(down, value)) {
                down += value;
            }
        }
        remove {
            down -= value;
        }
    }

    /// <summary>
    ///     Gets the pressed event.
    /// </summary>
    /// <value>The pressed event.</value>
    public event ControlEvent Pressed {
        add {
            if (!CheckEventInInvocationList(pressed, value)) {
                pressed += value;
            }
        }
        remove {
            pressed -= value;
        }
    }

    /// <summary>
    ///     Gets the released event.
    /// </summary>
    /// <value>The released event.</value>
    public event ControlEvent Released {
        add {
            if (!CheckEventInInvocationList(released, value)) {
                released += value;
            }
        }
        remove {
            released -= value;
        }
    }

    /// <summary>
    /// Raised from Update when two recorded releases fall within clickCycleTime of each other;
    /// duplicate subscriptions are ignored as for the other events.
    /// </summary>
    public event ControlEvent DoubleClicked {
        add {
            if (!CheckEventInInvocationList(_doubleClicked, value)) {
                _doubleClicked += value;
            }
        }
        remove {
            _doubleClicked -= value;
        }
    }

    /// <summary>
    ///     Gets or sets the state of the control.
    /// </summary>
    /// <value>The state of the control.</value>
    [Browsable(false)]
    public ControlState ControlState {
        // Plain backing field: assigning it, as InjectCommand and the static reset helpers do,
        // decides what the next Update raises.
        get {
            return controlState;
        }
        set {
            controlState = value;
        }
    }

    /// <summary>
    ///     Gets a value indicating whether this instance is selectable.
    /// </summary>
    /// <value><b>true</b> if this instance is selectable; otherwise, <b>false</b>.</value>
    [Browsable(false)]
    public bool Selectable {
        // Gates the Active setter: while false, setting Active always leaves the control inactive.
        get;
        set;
    }

    /// <summary>
    ///     Gets or sets a value indicating whether [keep focus].
    /// </summary>
    /// <value><b>true</b> if [keep focus]; otherwise, <b>false</b>.</value>
    public bool KeepFocus {
        // When true, a press inside the control registers it in focusedControl for that device.
        // Until the release, HandleInputCommands sends that device's commands to it wherever the
        // pointer is, and moves keep it Hovered.
        get;
        set;
    }

    /// <summary>
    ///     Gets or sets a value indicating whether [keep pressed focus].
    /// </summary>
    /// <value><b>true</b> if [keep pressed focus]; otherwise, <b>false</b>.</value>
    public bool KeepPressedFocus {
        // When true, a press registers the control in currentPressedControls, which routes the
        // device when it has no focus entry. Drag and DragStart commands are also rewritten to
        // Move while the control is Pressed or PressLeaved.
        get;
        set;
    }

    /// <summary>
    ///     Gets a value indicating whether this instance is pressed.
    /// </summary>
    /// <value><b>true</b> if this instance is pressed; otherwise, <b>false</b>.</value>
    public virtual bool IsPressed {
        get {
            // Reads DrawState, which only Update sets. So it reflects the state as of the last
            // Update and is false while the control is disabled or hidden.
            return DrawState == DrawState.Pressed;
        }
    }
    #endregion

    #region Override
    /// <summary>
    ///     Gets or sets a value indicating whether [active].
    /// </summary>
    /// <value><b>true</b> if [active]; otherwise, <b>false</b>.</value>
    [Browsable(false)]
    public override bool Active {
        get {
            return base.Active;
        }
        set {
            // Clearing first and returning early means a non-selectable control ends inactive
            // whatever value is assigned.
            base.Active = false;
            if (!Selectable) {
                return;
            }
            base.Active = value;
        }
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this <see cref="Panel" /> is visible.
    /// </summary>
    /// <value><b>true</b> if visible; otherwise, <b>false</b>.</value>
    public override bool Visible {
        get {
            return base.Visible;
        }
        set {
            // Acts only on a real change: state goes back to None and the control leaves both
            // static maps, so a hidden control stops capturing any device.
            if (Visible != value) {
                base.Visible = value;
                ControlState = ControlState.None;
                RemoveFromFocusedStatics();
            }
        }
    }

    public override bool Enable {
        get {
            return base.Enable;
        }
        set {
            // An Enable change drops the control from the static maps but, unlike Visible, keeps
            // its ControlState.
            if (base.Enable != value) {
                base.Enable = value;
                RemoveFromFocusedStatics();
            }
        }
    }

    #endregion

    #endregion
    #region Methods
    #region Public

    /// <summary>
    ///     Handles the input commands.
    /// </summary>
    /// <param name="commands">The commands.</param>
    internal void HandleInputCommands(List<InputCommand> commands) {
        BaseControl current, comparer, nextHandled;

        // A null or empty list does nothing.
        if (commands == null) {
            return;
        }
        if (commands.Count > 0) {
            foreach (var command in commands) {
                // Gamepad commands skip hit testing: they go to the control mapped to the button,
                // or to Root and its parents when there is no mapping.
                if (command.Device == InputDevice.Gamepad) {
                    if (CommandManager.Instance.GamePadControlMapping.ContainsKey(command.button)) {
                        TryHandleInput(command, CommandManager.Instance.GamePadControlMapping[command.button]);
                    }
                    else {
                        TryHandleInput(command, (BaseControl)Root);
                    }
                }
                else {
                    // current is the control under the previous position and comparer the one
                    // under the new position. None, Drag and DragStart test with a zero offset;
                    // every other state uses the one-argument overload.
                    current = (command.State == InputState.None ||
                               command.State == InputState.Drag ||
                               command.State == InputState.DragStart
                                   ? GetIntersectedElement(command.LastPosition, 0.0f)
                                   : GetIntersectedElement(command.LastPosition)) as BaseControl;
                    comparer = (command.State == InputState.None ||
                                command.State == InputState.Drag ||
                                command.State == InputState.DragStart
                                    ? GetIntersectedElement(command.Position, 0.0f)
                                    : GetIntersectedElement(command.Position)) as BaseControl;

                    // Capture overrides hit testing: a focus entry for the device wins, else a
                    // press entry. Both variables then name the same control, so only it is
                    // offered the command.
                    if (focusedControl.ContainsKey(command.DeviceId)) {
                        current = focusedControl[command.DeviceId];
                        comparer = focusedControl[command.DeviceId];
                    } else if (currentPressedControls.ContainsKey(command.DeviceId)) {
                        current = currentPressedControls[command.DeviceId];
                        comparer = currentPressedControls[command.DeviceId];
                    }

                    // A touch press first turns every Hovered control in the tree back to None.
                    // The delegate is cached in a static field so it is created only once.
                    if (command.State == InputState.Pressed && command.Device == InputDevice.Touch) {
                        if (resetTouchStatesDelegate == null) {
                            resetTouchStatesDelegate = ResetTouchStates;
                        }
                        ForEachElement(resetTouchStatesDelegate, true);
                    }

                    // On Released or DragReleased, the whole root tree is walked. PressLeaved
                    // controls become ReleasedOutside and Hovered controls become None, and either
                    // kind loses its capture entries for this device.
                    if (command.State == InputState.Released || command.State == InputState.DragReleased) {
                        ElementDelegate removeOutdatedPressEvent = delegate(BaseElement element) {
                            if (element is BaseControl) {
                                if ((element as BaseControl).ControlState == ControlState.PressLeaved) {
                                    if (focusedControl.ContainsKey(command.DeviceId) && focusedControl[command.DeviceId] == (element as BaseControl)) {
                                        focusedControl.Remove(command.DeviceId);
                                    }
                                    if (currentPressedControls.ContainsKey(command.DeviceId) && currentPressedControls[command.DeviceId] == (element as BaseControl)) {
                                        currentPressedControls.Remove(command.DeviceId);
                                    }
                                    (element as BaseControl).ControlState = ControlState.ReleasedOutside;
                                    return false;
                                }
                                if ((element as BaseControl).ControlState == ControlState.Hovered) {
                                    if (focusedControl.ContainsKey(command.DeviceId) && focusedControl[command.DeviceId] == (element as BaseControl)) {
                                        focusedControl.Remove(command.DeviceId);
                                    }
                                    if (currentPressedControls.ContainsKey(command.DeviceId) && currentPressedControls[command.DeviceId] == (element as BaseControl)) {
                                        currentPressedControls.Remove(command.DeviceId);
                                    }
                                    (element as BaseControl).ControlState = ControlState.None;
                                }
                            }
                            return true;
                        };
                        Root.ForEachElement(removeOutdatedPressEvent, true);
                    }

                    // No control under either position and no capture: the command is dropped.
                    if (comparer == null && current == null) {
                        continue;
                    }
                    // The control under the new position is offered the command first, but only if
                    // enabled. nextHandled is whichever control in its parent chain accepted it,
                    // or null.
                    nextHandled = null;
                    if (comparer != null && comparer.Enable) {
                        nextHandled = TryHandleInput(command, comparer);
                    }
                    // The control under the previous position then gets the command with
                    // nextHandled as compareControl. If another control took it, this one sees the
                    // pointer as outside and moves to Leaved or PressLeaved; with null it uses its
                    // own hit test.
                    if (current != null && current != comparer) {
                        TryHandleInput(command, current, nextHandled);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tries the control, then each ancestor in turn, passing along the child it came up from. A
    /// control with HandleInput false is skipped but the walk continues, and a parent that is not a
    /// BaseControl ends it. Returns the control that accepted the command, or null when none did.
    /// </summary>
    private BaseControl TryHandleInput(InputCommand command, BaseControl control, BaseControl compareControl = null) {
        bool handled = false;

        if (control != null) {
            handled = control.HandleInput && control.OnHandleInputCommand(null, command, compareControl);
        }
        while (control != null && !handled) {
            var parent = control.Parent as BaseControl;
            if (parent != null) {
                handled = parent.HandleInput && parent.OnHandleInputCommand(control, command, compareControl);
            }
            control = parent;
        }
        return control;
    }

    /// <summary>
    ///     Injects a  inputCommand.
    /// </summary>
    /// <param name="inputCommand">The input inputCommand.</param>
    /// <param name="commandControlState">State of the control.</param>
    public void InjectCommand(InputCommand inputCommand, ControlState commandControlState) {
        // Sets the command and state directly, skipping hit tests and capture maps; the next
        // Update raises the matching events.
        lastHandledCommand = inputCommand;
        controlState = commandControlState;
    }

    /// <summary>
    ///     Called when [down].
    /// </summary>
    protected virtual void OnDown() {
        if (down != null) {
            down(this);
        }
    }

    /// <summary>
    ///     Called when [hovered].
    /// </summary>
    protected virtual void OnHovered() {
        if (hovered != null) {
            hovered(this);
        }
    }
    /// <summary>
    /// Lazily built in HandleInputCommands and shared by all controls.
    /// </summary>
    private static ElementDelegate resetTouchStatesDelegate;
    /// <summary>
    ///     Called when [pressed].
    /// </summary>
    /// <param name="screenPosition">The screen position.</param>
    protected virtual void OnPressed(Point screenPosition) {
        if (pressed != null) {
            pressed(this);
        }
    }

    /// <summary>
    ///     Called when [released].
    /// </summary>
    /// <param name="screenPosition">The screen position.</param>
    protected virtual void OnReleased(Point screenPosition) {
        // ProcessEvent is always called first; Released handlers run only when it returns false.
        if (!HookManager.ProcessEvent(HookEventTypes.ButtonPressed, this) && released != null) {
            released(this);
        }
    }

    /// <summary>
    ///     Called when [double clicked].
    /// </summary>
    protected virtual void OnDoubleClicked() {
        if (_doubleClicked != null) {
            _doubleClicked(this);
        }
    }
    /// <summary>
    /// Visits every element, turning Hovered controls to None; returning true for each element.
    /// </summary>
    private static bool ResetTouchStates(BaseElement element) {
        if (element is BaseControl && (element as BaseControl).ControlState == ControlState.Hovered) {
            (element as BaseControl).ControlState = ControlState.None;
        }
        return true;
    }
    /// <summary>
    ///     Handles the input command.
    /// </summary>
    /// <param name="childControl">The child control.</param>
    /// <param name="command">The command.</param>
    /// <param name="compareControl">The compare control.</param>
    /// <returns><b>true</b> if command has been handled; otherwise, <b>false</b>.</returns>
    protected virtual bool OnHandleInputCommand(BaseControl childControl, InputCommand command, BaseControl compareControl = null) {
        // A control waiting for Update to clear ReleasedOutside declines every command, so its
        // ancestors get them.
        if (ControlState == ControlState.ReleasedOutside) {
            return false;
        }
        // The original state is saved because a drag on a pressed control is rewritten to Move
        // here. The Move branch restores it before the command is stored.
        InputState hurryDragState = command.State;

        if (KeepPressedFocus) {
            if (command.State == InputState.DragStart || command.State == InputState.Drag) {
                if (ControlState == ControlState.Pressed || ControlState == ControlState.PressLeaved) {
                    command.State = InputState.Move;
                }
            }
        }
        // Hit tests widen the draw area by UserInputControlOffset except for None, which tests the
        // exact area.
        bool isLastCommandInOwnControlState = (command.State != InputState.None
            ? DrawArea.Intersects(command.LastPosition, UserInputControlOffset)
            : DrawArea.Intersects(command.LastPosition, 0.0f));
        bool commandInOwnControlState;

        // With a compareControl, the new position counts as inside only if this control is the one
        // that accepted the command on the comparer path.
        if (compareControl != null) {
            commandInOwnControlState = (command.State != InputState.None
                ? DrawArea.Intersects(command.Position, UserInputControlOffset)
                : DrawArea.Intersects(command.Position, 0.0f)) && compareControl == this;
        }
        else {
            commandInOwnControlState = (command.State != InputState.None
                ? DrawArea.Intersects(command.Position, UserInputControlOffset)
                : DrawArea.Intersects(command.Position, 0.0f));
        }

        // Move transitions: inside at both positions, or focused, gives Hovered, unless the state
        // is Pressed or Released, which are kept. Entering gives Entered, or Pressed again when
        // returning with the press held. Leaving gives PressLeaved from Pressed, else Leaved.
        // Outside both declines, so a parent may take it.
        switch (command.State) {
            case InputState.Move:
                command.State = hurryDragState;
                if (commandInOwnControlState && isLastCommandInOwnControlState || (focusedControl.ContainsKey(command.DeviceId) && focusedControl[command.DeviceId] == this)) {
                    if (ControlState != ControlState.Pressed && ControlState != ControlState.Released) {
                        ControlState = ControlState.Hovered;
                    }
                    lastHandledCommand = command;
                    return true;
                }
                if (commandInOwnControlState) {
                    if (ControlState == ControlState.PressLeaved) { // entered with mouse button pressed
                        ControlState = ControlState.Pressed;
                        lastHandledCommand = command;
                        return true;
                    }
                    ControlState = ControlState.Entered;
                    lastHandledCommand = command;
                    return true;
                }
                if (isLastCommandInOwnControlState) { // was in last mouse position
                    if (ControlState == ControlState.Pressed) {
                        ControlState = ControlState.PressLeaved;
                        lastHandledCommand = command;
                        return true;
                    }
                    ControlState = ControlState.Leaved;
                    lastHandledCommand = command;
                    return true;
                }
                break;
            // A press counts only when both positions are inside. The ContainsKey guards keep an
            // existing entry for the device, even one naming another control.
            case InputState.Pressed:
                if (commandInOwnControlState) {
                    if (isLastCommandInOwnControlState) {
                        if (KeepFocus && !focusedControl.ContainsKey(command.DeviceId)) {
                            focusedControl.Add(command.DeviceId, this);
                        }
                        if (KeepPressedFocus && !currentPressedControls.ContainsKey(command.DeviceId)) {
                            currentPressedControls.Add(command.DeviceId, this);
                        }
                        ControlState = ControlState.Pressed;
                        lastHandledCommand = command;
                        return true;
                    }
                }
                break;
            // Drops this control's capture entries for the device; focus also resets state to
            // None. A release inside becomes Released, which Update turns into OnReleased and a
            // click count. Outside, the command passes to ancestors.
            case InputState.Released:
                if (focusedControl.ContainsKey(command.DeviceId) && focusedControl[command.DeviceId] == this) {
                    ControlState = ControlState.None;
                    focusedControl.Remove(command.DeviceId);
                }
                if (currentPressedControls.ContainsKey(command.DeviceId) && currentPressedControls[command.DeviceId] == this) {
                    currentPressedControls.Remove(command.DeviceId);
                }
                if (commandInOwnControlState) {
                    ControlState = ControlState.Released;
                    lastHandledCommand = command;
                    return true;
                }
                break;
            // Like Released, but it clicks only when the control is still Pressed, so a drag that
            // began elsewhere and ends here does not.
            case InputState.DragReleased:
                if (focusedControl.ContainsKey(command.DeviceId) && focusedControl[command.DeviceId] == this) {
                    ControlState = ControlState.None;
                    focusedControl.Remove(command.DeviceId);
                }
                if (currentPressedControls.ContainsKey(command.DeviceId) && currentPressedControls[command.DeviceId] == this) {
                    currentPressedControls.Remove(command.DeviceId);
                }
                if (commandInOwnControlState && ControlState == ControlState.Pressed) {
                    ControlState = ControlState.Released;
                    lastHandledCommand = command;
                    return true;
                }
                break;
            // Drags not rewritten to Move reset the control and are declined, leaving them to
            // ancestors.
            case InputState.Drag:
                ControlState = ControlState.None;
                return false;
            case InputState.DragStart:
                ControlState = ControlState.None;
                return false;
            // Gamepad states are accepted without any hit test.
            case InputState.GamePadReleased:
                ControlState = ControlState.Released;
                lastHandledCommand = command;
                return true;
            case InputState.GamePadPressed:
                ControlState = ControlState.Pressed;
                lastHandledCommand = command;
                return true;
        }
        return false;
    }

    /// <summary>
    ///     Resets the state of the control.
    /// </summary>
    /// <param name="parentControl">The parent control.</param>
    public static void ResetControlState(BaseControl parentControl) {
        // Sets every BaseControl in the subtree to None; the static maps and DrawState are
        // untouched until the next Update.
        parentControl.ForEachElement(delegate (BaseElement element) {
            if (element is BaseControl) {
                (element as BaseControl).ControlState = ControlState.None;
            }
            return true;
        }, true);
    }

    /// <summary>
    ///     Removes the specified element.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><b>true</b> if element has been removed; otherwise, <b>false</b>.</returns>
    public override bool Remove(BaseElement element) {
        // A removed child control also loses all its subscribers, so it must be resubscribed if it
        // is added again.
        if (base.Remove(element)) {
            if (element is BaseControl) {
                (element as BaseControl).RemoveAllEventHandlers();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    ///     Removes all event handlers.
    /// </summary>
    public void RemoveAllEventHandlers() {
        pressed = null;
        released = null;
        _doubleClicked = null;
        hovered = null;
        down = null;
    }

    #endregion
    #region Private
    /// <summary>
    /// Keyed by device id and shared by all controls, these maps hold at most one focused and one
    /// press-captured control per device.
    /// </summary>
    private static Dictionary<int, BaseControl> focusedControl = new Dictionary<int, BaseControl>();
    private static Dictionary<int, BaseControl> currentPressedControls = new Dictionary<int, BaseControl>();
    /// <summary>
    /// Double-click window, in the same units as Time.TickDelta.
    /// </summary>
    private const float clickCycleTime = 0.4f;
    private const int maxControlTouches = 10;
    /// <summary>
    /// Counts releases inside the current window; reaching 2 raises DoubleClicked and resets it.
    /// </summary>
    private int doubleClickCounter;
    private bool downEventTriggered;
    private float clickTimer;
    private ControlState controlState;
    /// <summary>
    /// Last command this control accepted; Update takes its Position for the Pressed and Released
    /// callbacks.
    /// </summary>
    private InputCommand lastHandledCommand;
    private ControlEvent hovered;
    private ControlEvent down;
    private ControlEvent pressed;
    private ControlEvent released;
    private ControlEvent _doubleClicked;
    /// <summary>
    /// True when the handler is in the event's list already, so the add accessors leave it there once.
    /// </summary>
    private bool CheckEventInInvocationList(ControlEvent controlEvent, Delegate addingDelegate) {
        // Array.IndexOf uses delegate equality, so the same method on the same target counts as
        // already added.
        return controlEvent != null && Array.IndexOf(controlEvent.GetInvocationList(), addingDelegate) >= 0;
    }

    /// <summary>
    /// In each map only the first key naming this control is removed. The loop breaks right after
    /// the removal because the Keys enumeration cannot continue once the dictionary has changed.
    /// </summary>
    private void RemoveFromFocusedStatics() {
        if (focusedControl.ContainsValue(this)) {
            foreach (var key in focusedControl.Keys) {
                if (focusedControl[key] == this) {
                    focusedControl.Remove(key);
                    break;
                }
            }
        }
        if (currentPressedControls.ContainsValue(this)) {
            foreach (var key in currentPressedControls.Keys) {
                if (currentPressedControls[key] == this) {
                    currentPressedControls.Remove(key);
                    break;
                }
            }
        }
    }
    #endregion
    #endregion
}
}
