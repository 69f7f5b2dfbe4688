namespace Delta.Rendering.Basics.Fonts
{
    /// <summary>
    /// Styles a font can be created with.
    /// </summary>
    public enum FontStyle
    {
        /// <summary>
        /// Flags that can be combined; the integer value is part of the content name for fonts not
        /// rendered as distance fields.
        /// </summary>
        Normal = 0,
        Italic = 1,
        Bold = 2,
        Underline = 4,
        AddShadow = 8,
        AddOutline = 16,
        HighContrast = 32,
        LowContrast = 64,
        ClearTypeAntiAliasing = 128,
        NoAntiAliasing = 256,
        DistanceFieldFilter = 512,
    }
}
