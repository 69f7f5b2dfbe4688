namespace Delta.UserInterface.Controls.Groups
{
    /// <summary>
    /// The base type shared by group panels; it adds nothing to StackPanel.
    /// </summary>
    public abstract class BaseGroup : StackPanel
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public BaseGroup() : this(false) { }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="constructFromContent">Do we use this instance for loading the UI component from an UI file or not</param>
        public BaseGroup(bool constructFromContent) : base(constructFromContent) {}
    }
}
