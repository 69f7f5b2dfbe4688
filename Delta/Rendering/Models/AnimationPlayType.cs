/*
 * Lists five play modes, numbered 0 through 4 in declaration order.
 */
namespace Delta.Rendering.Models {

    public enum AnimationPlayType {

        Normal,
        Random,
        Sequential,
        SequentialAuto,
        Stopping,
    }
}
