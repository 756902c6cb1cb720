using UnityEngine;

/// <summary>
/// The door a visitor comes in through (Level.Door). Its Animator plays it open and closed by the
/// bool "open", which is also where the door keeps its state.
/// </summary>
[RequireComponent(typeof(Animator))]
public class TreeDoor : Element
{
    private const string OPEN = "open";

    public bool DoorIsOpen
    {
        get { return GetComponent<Animator>().GetBool(OPEN); }
    }

    public void ClickOpen()
    {
        GetComponent<Animator>().SetBool(OPEN, true);
    }

    public void ClickClose()
    {
        GetComponent<Animator>().SetBool(OPEN, false);
    }
}
