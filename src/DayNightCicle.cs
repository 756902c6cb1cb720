/*
 * Keeps a day or night flag, mirrors it to this object's Animator and to optional extra animators,
 * and raises OnDayChanged. SetDay and SetNight act only on an actual change, so repeated calls
 * raise no event. Its polygon collider answers placement checks.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class DayChanged : UnityEvent<bool>
{
}

public class DayNightCicle : MonoBehaviour
{

    public DayChanged OnDayChanged;

    public bool DayAtStart;

    public bool Day;

    [Tooltip("allow to trigger more night day cicles for other animators, f.ex. used for sea-object in doody house")]
    [SerializeField]
    DaytimeEffected[] optionalEffected;

    [System.Serializable]
    public class DaytimeEffected
    {
        public Animator animator;
        public string boolFlag = "night";
        public bool setTrueOnDay = true;
    }

    public Transform holderForGlowItems;

    public void Start()
    {
        if (DayAtStart)
            SetDay();
    }

    public void SetDay()
    {
        // The guard makes repeated SetDay calls a no-op. It also means Start's SetDay does nothing
        // when Day is already true.
        if (!Day)
        {
            Day = true;
            GetComponent<Animator>().SetBool("Day", Day);

            HandelOptionalEffectedObjects();

            if (OnDayChanged != null)
            {
                OnDayChanged.Invoke(Day);
            }
        }
    }

    public void SetNight()
    {
        if (Day)
        {
            Day = false;
            GetComponent<Animator>().SetBool("Day", Day);

            HandelOptionalEffectedObjects();

            if (OnDayChanged != null)
            {
                OnDayChanged.Invoke(Day);
            }
        }
    }

    public bool CanPlace(Vector2 pos)
    {
       
        // True only when the point lies inside this object's PolygonCollider2D.
        return GetComponent<PolygonCollider2D>().OverlapPoint(pos);
    }

    void HandelOptionalEffectedObjects()
    {
        if (optionalEffected != null && optionalEffected.Length > 0)
        {
            for (int i = 0; i < optionalEffected.Length; i++)
            {
                if (optionalEffected[i] != null && optionalEffected[i].animator != null && !string.IsNullOrEmpty(optionalEffected[i].boolFlag))
                {
                    // Each entry gets Day or its inverse. With the defaults, flag night and
                    // setTrueOnDay true, the flag is true by day and false at night.
                    optionalEffected[i].animator.SetBool(optionalEffected[i].boolFlag, optionalEffected[i].setTrueOnDay ? Day : !Day);

                }
            }
        }
    }
}
