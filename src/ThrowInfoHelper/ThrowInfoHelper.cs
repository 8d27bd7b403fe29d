namespace Arms.ThrowInfoHelper
{
    /// <summary>
    /// Stored as an sbyte; it chooses whether a throw sets the object's position or its velocity.
    /// </summary>
    public enum ThrowTranslation : sbyte
    {
        // 0 is left for a ThrowInfo whose translation is not set.
        Position = 1,
        Velocity = 2,
    }

    /// <summary>
    /// Stored as an sbyte; the choices are standard, no gravity, and tracking throws.
    /// </summary>
    public enum ThrowType : sbyte
    {
        standard = 0,
        noGrav = 1,
        tracker = 2,
    }
}
