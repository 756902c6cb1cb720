using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The house of a room scene: its floors are Levels below this object, from the ground floor
/// (index 0) upwards. All floors stay active, so the items on every floor are saved and restored
/// with the scene; the camera shows one floor at a time, the active one. The LevelManger only
/// starts the Levels at the scene root, so the house starts its ground floor itself. Changing the
/// floor (swipe, floor button, character dropped on the stairs) cleans up the old floor and starts
/// the new one with Level.StartThisLevel, which makes it the house's ActiveLevel.
/// </summary>
public class House : MonoBehaviour
{
    /// <summary>
    /// The house of the loaded room, null when the room has none.
    /// </summary>
    public static House Instance { get; private set; }

    [Tooltip("the floors from the ground floor upwards, each a Level below the house")]
    public List<Level> Floors = new List<Level>();

    /// <summary>
    /// The floor that is played; set by Level.StartThisLevel.
    /// </summary>
    public Level ActiveLevel { get; set; }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Runs after the scene has loaded and before its saved items are restored, so the content bar
    /// of the ground floor is there when they are.
    /// </summary>
    void Start()
    {
        if (Floors.Count <= 0)
        {
            Debug.LogWarning("House " + name + " has no floors, please fix inspector setup");
            return;
        }
        ShowFloor(Floors[0]);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// To the floor above, if the active floor lets the player go up and there is one.
    /// </summary>
    public void Up()
    {
        ChangeFloor(1);
    }

    /// <summary>
    /// To the floor below, if the active floor lets the player go down and there is one.
    /// </summary>
    public void Down()
    {
        ChangeFloor(-1);
    }

    /// <summary>
    /// A house has no floor of its own that a purchase unlocks; the active floor is set up again,
    /// so it starts with the purchase in force.
    /// </summary>
    public void OnFakePurchased()
    {
        if (ActiveLevel == null)
        {
            return;
        }
        Level floor = ActiveLevel;
        floor.CleanUpLevel();
        ShowFloor(floor);
    }

    /// <summary>
    /// direction 1 is up, -1 is down. Nothing happens while no floor is active, when the active
    /// floor forbids that direction (Level.CanUp / CanDown) or when there is no floor there.
    /// </summary>
    private void ChangeFloor(int direction)
    {
        if (ActiveLevel == null)
        {
            return;
        }
        if ((direction > 0 && !ActiveLevel.CanUp) || (direction < 0 && !ActiveLevel.CanDown))
        {
            return;
        }

        int index = Floors.IndexOf(ActiveLevel) + direction;
        if (index < 0 || index >= Floors.Count || Floors[index] == null)
        {
            return;
        }

        ActiveLevel.CleanUpLevel();
        ShowFloor(Floors[index]);
    }

    /// <summary>
    /// Puts the camera on the floor (its position plus its LevelOffset, the camera keeps its depth)
    /// and starts it.
    /// </summary>
    private void ShowFloor(Level floor)
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            Vector3 target = floor.transform.position + floor.LevelOffset;
            camera.transform.position = new Vector3(target.x, target.y, camera.transform.position.z);
        }
        floor.StartThisLevel();
    }
}
