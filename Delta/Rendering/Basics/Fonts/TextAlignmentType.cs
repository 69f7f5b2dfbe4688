namespace Delta.Rendering.Basics.Fonts
{
    /// <summary>
    /// How text is aligned in its area.
    /// </summary>
    public enum TextAlignmentType
    {
        /// <summary>
        /// Center is the only value that centers glyphs on the pen; the others place them from the
        /// top left.
        /// </summary>
        Center = 0,
        TopLeft = 1,
        Left = 2,
        Right = 3,
    }
}
