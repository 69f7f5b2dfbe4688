namespace Delta.Rendering.Enums
{
    ///<summary>
    ///The pass MaterialManager draws in; meshes can have a material of their own for each pass.
    ///</summary>
    public enum RenderPasses
    {
        ///<summary>
        ///Draws only the 3D layer with depth (NormalWithDepth), for example into a render target.
        ///</summary>
        ScenePass,
        ///<summary>
        ///Draws the meshes with their shadow materials into the shadow map.
        ///</summary>
        ShadowPass,
        ///<summary>
        ///Draws every layer and then the dynamic (clipped) user interface: the frame shown on the
        ///screen.
        ///</summary>
        ScreenPass,
    }
}
