/// <summary>
/// Where a room scene of a house lies: the garden outside, or inside the house with its floors.
/// </summary>
public enum LevelPosition
{
    OUTSIDE,
    INSIDE
}
