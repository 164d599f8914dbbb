namespace SpaceMiner
{
    /// <summary>
    /// A turn of the player's gravity by the gravity boots, toward the wall the arrow points at:
    /// Up the one ahead, Down the one behind, Left and Right those to the sides. Normal restores
    /// world down.
    /// </summary>
    public enum GravityShift
    {
        Normal,
        Up,
        Down,
        Left,
        Right
    }
}
