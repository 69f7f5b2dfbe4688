/*
 * Holds the engine's debug options: module names, feature switches, a framerate limit, the window
 * position and two DebugMode flag sets. It also tracks in needsSave whether any of them has
 * changed. Each public setter ignores a value equal to the current one and otherwise stores it and
 * sets needsSave, so a caller can apply many changes and then check the flag once. ResetToDefaults
 * pushes the default constants through those setters. Load reads the children of an XmlNode mostly
 * straight into the backing fields, and Save writes every setting back as a named child node. Load
 * also builds the module summary kept in Log.loadedModules.
 */
using System;
using Delta.Utilities;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;

namespace BralaVan.Dynamic
{
    /// <summary>
    /// Defines debug settings, which can be used to change the running app, without removing the
    /// visible-to-user settings. Can also let users get more information about performance.
    /// </summary>
    public class DebugSettings
    {
        /// <summary>
        /// Defaults applied by ResetToDefaults. The physics default is one comma-separated string
        /// holding three names, and it is stored exactly as written.
        /// </summary>
        private const string DefaultGraphicModule = "OpenTK";
        private const string DefaultInputModule = "Windows";
        private const string DefaultAudioModule = "OpenTK";
        private const string DefaultVideoModule = "Vlc";
        private const string DefaultPhysicsModule = "Jitter, JigLib, Farseer";

        /// <summary>
        /// Both flag sets reset to None, so ResetToDefaults leaves no profiling or debug mode on.
        /// </summary>
        private const DebugMode DefaultProfilingModes = DebugMode.None;
        private const DebugMode DefaultDebugModes = DebugMode.None;

        /// <summary>
        /// Empty text is how "no limit" is stored; the LimitFramerate setter turns it into a
        /// LimitFramerateNumber of 0.
        /// </summary>
        private const string DefaultLimitFramerate = "";

        private const bool DefaultLogFramerateWhenQuitting = false;
        private const bool DefaultAllowDevelopmentAssemblyUpdating = false;
        private const bool DefaultCheckIfContentIsUpToDate = false;

        /// <summary>
        /// Backing fields. Load assigns most of them directly, bypassing the setters, so those
        /// loads do not mark the settings as changed.
        /// </summary>
        private string graphicModule, inputModule, audioModule, videoModule, physicsModule;
        private string limitFramerate;
        private Point windowPosition;
        private bool logFramerateWhenQuitting, allowDevelopmentAssemblyUpdating, checkIfContentIsUpToDate;
        private bool isSoundEnabled, isMusicEnabled, isVideoEnabled, isTouchEnabled;
        /// <summary>
        /// Dirty flag. This class only ever sets it to true: from a setter that changes a value, or
        /// from Load when a value has to be rewritten or an unknown tag is found.
        /// </summary>
        internal bool needsSave;

        /// <summary>
        /// Name of the graphic module to use. Changing it marks the settings as needing to be
        /// saved.
        /// </summary>
        public string GraphicModule
        {
            get { return graphicModule; }
            set
            {
                // Assigning the current value returns early, so re-applying an unchanged setting
                // does not set needsSave. Every other setter in this class follows the same
                // pattern.
                if (value == graphicModule)
                    return;
                graphicModule = value;
                needsSave = true;
            }
        }

        /// <summary>
        /// See GraphicModule's description.
        /// </summary>
        public string InputModule
        {
            get { return inputModule; }
            set
            {
                if (value == inputModule)
                    return;
                inputModule = value;
                needsSave = true;
            }
        }

        /// <summary>
        /// See GraphicModule's description.
        /// </summary>
        public string AudioModule
        {
            get { return audioModule; }
            set
            {
                if (value == audioModule)
                    return;
                audioModule = value;
                needsSave = true;
            }
        }

        /// <summary>
        /// See GraphicModule's description.
        /// </summary>
        public string VideoModule
        {
            get { return videoModule; }
            set
            {
                if (value == videoModule)
                    return;
                videoModule = value;
                needsSave = true;
            }
        }

        /// <summary>
        /// See GraphicModule's description.
        /// </summary>
        public string PhysicsModule
        {
            get { return physicsModule; }
            set
            {
                if (value == physicsModule)
                    return;
                physicsModule = value;
                needsSave = true;
            }
        }

        /// <summary>
        /// Limits the framerate.
        /// If the input is not a number, zero or just empty, the limit number is set to 0.
        /// Default: empty
        /// </summary>
        string LimitFramerate
        {
            get { return limitFramerate; }
            // Keeps the text form and LimitFramerateNumber in step. For example, "60" stores "60"
            // and 60, while "abc" and "0" both end up as "" and 0.
            set
            {
                if (limitFramerate == value)
                    return;
                // A null or empty value is kept as given, so null stays null, and the numeric
                // limit becomes 0.
                if (string.IsNullOrEmpty(value))
                {
                    limitFramerate = value;
                    LimitFramerateNumber = 0;
                    needsSave = true;
                    return;
                }
                
                int limit = 0;
                // If parsing fails, limit keeps its initial 0, which sends non-numeric text into
                // the reset branch below.
                if (int.TryParse(value, out limit))
                {
                    limitFramerate = value;
                    LimitFramerateNumber = limit;
                }
                // This branch also catches a successful parse of "0", so a stored limit of zero is
                // always saved as empty text.
                if (limit == 0)
                {
                    limitFramerate = "";
                    LimitFramerateNumber = 0;
                }
                // Reached for every value that differs from the current text, whether or not it
                // parsed.
                needsSave = true;
            }
        }

        /// <summary>
        /// The numeric limit. Within this class only the LimitFramerate setter writes it; setting
        /// it directly neither updates the text nor sets needsSave.
        /// </summary>
        public int LimitFramerateNumber { get; set; }
        /// <summary>
        /// Value WindowPosition is reset to by ResetToDefaults.
        /// </summary>
        static readonly Point DefaultWindowPosition = new Point(-1, -1);

        public Point WindowPosition
        {
            get { return windowPosition; }
            set
            {
                if (value == windowPosition)
                    return;
                windowPosition = value;
                needsSave = true;
            }
        }

        public bool LogFramerateWhenQuitting
        {
            get { return logFramerateWhenQuitting; }
            set
            {
                if (value == logFramerateWhenQuitting)
                    return;
                logFramerateWhenQuitting = value;
                needsSave = true;
            }
        }

        public bool AllowDevelopmentAssemblyUpdating
        {
            get { return allowDevelopmentAssemblyUpdating; }
            set
            {
                if (value == allowDevelopmentAssemblyUpdating)
                    return;
                allowDevelopmentAssemblyUpdating = value;
                needsSave = true;
            }
        }

        public bool CheckIfContentIsUpToDate
        {
            get { return checkIfContentIsUpToDate; }
            set
            {
                if (value == checkIfContentIsUpToDate)
                    return;
                checkIfContentIsUpToDate = value;
                needsSave = true;
            }
        }

        public bool IsSoundEnabled
        {
            get { return isSoundEnabled; }
            set
            {
                if (value == isSoundEnabled)
                    return;
                isSoundEnabled = value;
                needsSave = true;
            }
        }

        public bool IsMusicEnabled
        {
            get { return isMusicEnabled; }
            set
            {
                if (value == isMusicEnabled)
                    return;
                isMusicEnabled = value;
                needsSave = true;
            }
        }

        public bool IsVideoEnabled
        {
            get { return isVideoEnabled; }
            set
            {
                if (value == isVideoEnabled)
                    return;
                isVideoEnabled = value;
                needsSave = true;
            }
        }

        public bool IsTouchEnabled
        {
            get { return isTouchEnabled; }
            set
            {
                if (value == isTouchEnabled)
                    return;
                isTouchEnabled = value;
                needsSave = true;
            }
        }

        /// <summary>
        /// Profiling flag bits. ProfilingModes only has a setter, so code reads them through
        /// IsProfilingModeOn.
        /// </summary>
        DebugMode profilingModes;

        internal DebugMode ProfilingModes
        {
            set
            {
                if (value == profilingModes)
                    return;
                profilingModes = value;
                needsSave = true;
            }
        }

        DebugMode debugModes;

        internal DebugMode DebugModes
        {
            set
            {
                if (value == debugModes)
                    return;
                debugModes = value;
                needsSave = true;
            }
        }

        internal DebugSettings()
        {
        }

        /// <summary>
        /// True only when every bit of checkMode is set. For example, with A|B on, checking A is
        /// true but checking A|C is false.
        /// </summary>
        public bool IsProfilingModeOn(DebugMode checkMode)
        {
            return (profilingModes & checkMode) == checkMode;
        }

        internal void ToggleProfilingMode(DebugMode modeToToggle)
        {
            // XOR flips each given bit. Unlike the ProfilingModes setter, this does not set
            // needsSave.
            profilingModes ^= modeToToggle;
        }

        public bool IsDebugModeOn(DebugMode checkMode)
        {
            return (debugModes & checkMode) == checkMode;
        }

        public void ToggleDebugMode(DebugMode modeToToggle)
        {
            // Flips bits in place without setting needsSave, so a toggled debug mode is only
            // written if something else marks the settings dirty before Save.
            debugModes ^= modeToToggle;
        }

        /// <summary>
        /// Flips the bits only when the current state (as IsDebugModeOn reports it) differs from
        /// the requested one, so calling it twice with the same flag changes nothing the second
        /// time.
        /// </summary>
        public void SetDebugMode(DebugMode modeToEnable, bool on)
        {
            if (IsDebugModeOn(modeToEnable))
            {
                if (!on)
                    debugModes ^= modeToEnable;
            }
            else if (on)
                debugModes ^= modeToEnable;
        }

        /// <summary>
        /// Goes through the setters, so needsSave ends up true only if at least one value actually
        /// differed from its default.
        /// </summary>
        internal void ResetToDefaults()
        {
            IsSoundEnabled = true;
            IsMusicEnabled = true;
            IsVideoEnabled = true;
            IsTouchEnabled = true;
            GraphicModule = DefaultGraphicModule;
            InputModule = DefaultInputModule;
            AudioModule = DefaultAudioModule;
            VideoModule = DefaultVideoModule;
            PhysicsModule = DefaultPhysicsModule;
            ProfilingModes = DefaultProfilingModes;
            DebugModes = DefaultDebugModes;
            WindowPosition = DefaultWindowPosition;
            // Through the LimitFramerate setter, this empty default also sets LimitFramerateNumber
            // to 0.
            LimitFramerate = DefaultLimitFramerate;
            LogFramerateWhenQuitting = DefaultLogFramerateWhenQuitting;
            AllowDevelopmentAssemblyUpdating = DefaultAllowDevelopmentAssemblyUpdating;
            CheckIfContentIsUpToDate = DefaultCheckIfContentIsUpToDate;
        }

        /// <summary>
        /// Matches tag names in lower case, so their casing in the file does not matter. A setting
        /// missing from the node keeps its current value, and a repeated tag overwrites the earlier
        /// one.
        /// </summary>
        internal void Load(XmlNode parentNode)
        {
            foreach (XmlNode child in parentNode.Children)
            {
                switch (child.Name.ToLower())
                {
                    case "graphicmodule":
                        // Strips every "Graphic" substring, so "OpenTKGraphic" becomes "OpenTK".
                        // It also sets needsSave so that the next Save writes the shortened name.
                        if (child.Value.Contains("Graphic"))
                        {
                            graphicModule = child.Value.Replace("Graphic", "");
                            needsSave = true;
                        }
                        else
                            graphicModule = child.Value;
                        break;
                    case "inputmodule":
                        inputModule = child.Value;
                        break;
                    case "audiomodule":
                        audioModule = child.Value;
                        break;
                    case "videomodule":
                        videoModule = child.Value;
                        break;
                    case "physicsmodule":
                        physicsModule = child.Value;
                        break;
                    case "profilingmodes":
                        profilingModes = child.Value.ToEnum<DebugMode>();
                        break;
                    case "debugmodes":
                        debugModes = child.Value.ToEnum<DebugMode>();
                        break;
                    case "windowposition":
                        windowPosition = Point.FromString(child.Value);
                        break;
                    case "limitframerate":
                        // Unlike the other cases, this goes through the property. Its text is
                        // therefore parsed into LimitFramerateNumber, and needsSave is set
                        // whenever it differs from the current field.
                        LimitFramerate = child.Value;
                        break;
                    case "logframeratewhenquitting":
                        // bool.TryParse writes false to the field when parsing fails, so a
                        // malformed value loads as false and logs a warning.
                        if (!bool.TryParse(child.Value, out logFramerateWhenQuitting))
                            Log.Warning("Failed to load boolean value for LogFramerateWhenQuitting=" + child.Value);
                        break;
                    case "allowdevelopmentassemblyupdating":
                        if (!bool.TryParse(child.Value, out allowDevelopmentAssemblyUpdating))
                            Log.Warning("Failed to load boolean value for AllowDevelopmentAssemblyUpdating=" + child.Value);
                        break;
                    case "checkifcontentisuptodate":
                        if (!bool.TryParse(child.Value, out checkIfContentIsUpToDate))
                            Log.Warning("Failed to load boolean value for CheckIfContentIsUpToDate=" + child.Value);
                        break;
                    case "issoundenabled":
                        isSoundEnabled = child.GetValueAs<bool>(true);
                        break;
                    case "ismusicenabled":
                        isMusicEnabled = child.GetValueAs<bool>(true);
                        break;
                    case "isvideoenabled":
                        isVideoEnabled = child.GetValueAs<bool>(true);
                        break;
                    case "istouchenabled":
                        isTouchEnabled = child.GetValueAs<bool>(true);
                        break;
                    // Unknown tags are logged and mark the settings dirty. Save writes only the
                    // known tags, so the next save drops them.
                    default:
                        Log.Warning("Unsupported Debug setting: " + child.Name + "=" + child.Value);
                        needsSave = true;
                        break;
                }
            }
            // The summary lists each module, adding a note after the input, audio and video
            // entries for any related feature switch that is off.
            Log.loadedModules = "Graphic=" + GraphicModule + ", Input=" + InputModule + (!isTouchEnabled ? " (touch is disabled)" : "") +
                ", Audio=" + AudioModule + (!isSoundEnabled ? " (sound is disabled)" : "") + (!isMusicEnabled ? " (music is disabled)" : "") +
                ", Video=" + VideoModule + (!isVideoEnabled ? " (video is disabled)" : "") + ", Physics=" + PhysicsModule;
        }

        /// <summary>
        /// Adds one child per setting, using the names that Load matches case-insensitively. Flag
        /// sets are written with the enum's ToString. This method does not reset needsSave.
        /// </summary>
        internal void Save(XmlNode node)
        {
            node.AddChild("GraphicModule").Value = GraphicModule;
            node.AddChild("InputModule").Value = InputModule;
            node.AddChild("AudioModule").Value = AudioModule;
            node.AddChild("VideoModule").Value = VideoModule;
            node.AddChild("PhysicsModule").Value = PhysicsModule;
            // Writes the backing field, because ProfilingModes has no getter.
            node.AddChild("ProfilingModes").Value = profilingModes.ToString();
            node.AddChild("DebugModes").Value = debugModes.ToString();
            node.AddChild("WindowPosition").Value = WindowPosition.ToString("", "");
            node.AddChild("LimitFramerate").Value = LimitFramerate;
            node.AddChild("LogFramerateWhenQuitting").Value = LogFramerateWhenQuitting.ToString();
            node.AddChild("AllowDevelopmentAssemblyUpdating").Value = AllowDevelopmentAssemblyUpdating.ToString();
            node.AddChild("CheckIfContentIsUpToDate").Value = CheckIfContentIsUpToDate.ToString();
            node.AddChild("IsSoundEnabled").Value = IsSoundEnabled.ToString();
            node.AddChild("IsMusicEnabled").Value = IsMusicEnabled.ToString();
            node.AddChild("IsVideoEnabled").Value = IsVideoEnabled.ToString();
            node.AddChild("IsTouchEnabled").Value = IsTouchEnabled.ToString();
        }
    }
}
