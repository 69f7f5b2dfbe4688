namespace Delta.Rendering.Enums
{
    ///<summary>
    ///A layer of the renderer.
    ///</summary>
    public enum RenderLayer
    {
        ///<summary>
        ///The background layer.
        ///</summary>
        Background,
        ///<summary>
        ///The normal layer.
        ///</summary>
        Normal,
        ///<summary>
        ///The normal layer, but with depth testing enabled.
        ///</summary>
        NormalWithDepth,
        ///<summary>
        ///The front layer.
        ///</summary>
        Front,
        ///<summary>
        ///The UI layer.
        ///</summary>
        UI,
        ///<summary>
        ///The text layer.
        ///</summary>
        Text,
        ///<summary>
        ///The overlay layer.
        ///</summary>
        Overlay,
        ///<summary>
        ///The overlay text layer.
        ///</summary>
        OverlayText,
        ///<summary>
        ///The dynamic layer.
        ///</summary>
        Dynamic,
        ///<summary>
        ///The layer of the user interface and its texts, the text layer's other name.
        ///</summary>
        GUI = Text,
        ///<summary>
        ///Clipped user interface drawing, the dynamic layer's other name.
        ///</summary>
        GUIRoundedDynamic = Dynamic,
    }
}
