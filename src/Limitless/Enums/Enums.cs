namespace Limitless.Enums
{
    /// <summary>Enum for axis warp mode</summary>
    public enum AxisMode
    {
        Vertical, Horizontal
    }

    /// <summary>Mode for blending textures</summary>
    public enum BlendingMode
    {
        /// <summary>
        /// Values follow declaration order. Reordering or inserting members changes any stored
        /// integer values.
        /// </summary>
        Normal, Darken, Multiply, ColorBurn, LinearBurn, DarkerColor, Lighten, Screen, ColorDodge, LinearDodge, LighterColor, Overlay, SoftLight, HardLight, VividLight, LinearLight, PinLight, HardMix, Difference, Exclusion, Subtract, Divide
    }

    /// <summary>Enum for interval mode</summary>
    public enum IntervalMode
    {
        Infinite, Periodic, Random
    }

    /// <summary>Enum for vignette mode</summary>
    public enum VignetteShape
    {
        /// <summary>
        /// Member names are lowercase here, unlike the other enums.
        /// </summary>
        circle, roundedCorners
    }

    /// <summary>Enum for warp mode</summary>
    public enum WarpMode
    {
        SimpleWarp, CubicDistortion
    }
}
