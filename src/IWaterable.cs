/// <summary>
/// Something that reacts to the water of the watering can (seed, sand hill, plant, sand). The
/// can's water stream (Watering) calls these while it pours on the thing.
/// </summary>
public interface IWaterable
{
    /// <summary>
    /// The water reaches it.
    /// </summary>
    void WaterEnter();

    /// <summary>
    /// The water still falls on it (once a physics step).
    /// </summary>
    void WaterStay();

    /// <summary>
    /// The water has left it, or the can stopped pouring.
    /// </summary>
    void WaterExit();
}
