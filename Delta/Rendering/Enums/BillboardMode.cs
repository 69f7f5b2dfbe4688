using System;

namespace Delta.Rendering.Enums
{
    ///<summary>
    ///How a 3D quad (Material3DColored) is turned: towards the camera (billboard) or lying in a
    ///plane.
    ///</summary>
    [Flags]
    public enum BillboardMode
    {
        ///<summary>
        ///A plane, not turned towards the camera.
        ///</summary>
        None = 0,
        ///<summary>
        ///The quad is placed at its position.
        ///</summary>
        Position = 1,
        ///<summary>
        ///The quad is scaled to its size.
        ///</summary>
        Scale = 2,
        ///<summary>
        ///All billboards share the camera's view plane instead of each facing the camera.
        ///</summary>
        Collective = 4,
        ///<summary>
        ///The billboard only turns around the X axis.
        ///</summary>
        RightAxisOnly = 8,
        ///<summary>
        ///The billboard only turns around the Y axis.
        ///</summary>
        FrontAxisOnly = 16,
        ///<summary>
        ///The billboard only turns around the Z axis.
        ///</summary>
        UpAxisOnly = 32,
        ///<summary>
        ///The billboard turns around every axis, the default of 3D materials.
        ///</summary>
        AllAxes = 64,
        ///<summary>
        ///The billboard does not turn at all.
        ///</summary>
        NoAxis = 128,
        ///<summary>
        ///The quad is built in the XY plane instead of the XZ plane.
        ///</summary>
        CreateInXYPlane = 256,
    }
}
