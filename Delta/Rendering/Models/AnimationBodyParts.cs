namespace Delta.Rendering.Models {
    /// <summary>
    /// Specifies where the model should receive animation data from.
    /// </summary>
    public enum AnimationBodyParts {
        /// <summary>
        /// The animation data will be for the entire model.
        /// </summary>
        All,

        /// <summary>
        /// The animation data will be for the upper body only.
        /// </summary>
        UpperBody,

        /// <summary>
        /// The animation data will be for the lower body only.
        /// </summary>
        LowerBody,
    }
}
