/*
 * Tapping the clock, or a minute count divisible by Minutes, opens the door with the tab trigger
 * and shows one randomly chosen animal. From that point kuckuckBusy blocks new calls until the
 * state listener reports that the come-out state has exited. Entering that state plays the clip at
 * the chosen animal's index, so Animals and AnimalClips are parallel lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class CuckooClock : Element
{
    public Animator Door;
    public OnStateListener stateListenerAnimalComeOut;

    public List<GameObject> Animals = new List<GameObject>();

    public List<AudioClip> AnimalClips = new List<AudioClip>();
    private bool kuckuckBusy;
    private int currentAnimalId;

    private void Start()
    {
        if (stateListenerAnimalComeOut != null)
        {
            stateListenerAnimalComeOut.OnStateEnterEvent += OnAnimalComesOutAni;
            stateListenerAnimalComeOut.OnStateExitEvent += OnAnimalComesOutAniDone;
        }    
     }

    public override void OnClick(Vector2 position)
    {
        PlayKuckuck();
        base.OnClick(position);
    }

    private void PlayKuckuck()
    {
        if (kuckuckBusy)
        {
            Debug.Log("OnClick ignored, kuckuk busy");
            return;
        }
        kuckuckBusy = true;
        // If the door is already in the Tuer auf state, no trigger is set, but the busy flag stays
        // on until the exit event.
        if (!Door.GetCurrentAnimatorStateInfo(0).IsName("Tuer auf"))
        {
            currentAnimalId = RandomAnimal();
            Door.SetTrigger("tab");
        }
    }

    private void OnAnimalComesOutAni()
    {
        Singleton<AudioEffectManager>.Instance.PlayAudioEffect(AnimalClips[currentAnimalId], false, true);
    }

    private void OnAnimalComesOutAniDone()
    {
        kuckuckBusy = false;
    }

    private int lastAnimalId = -1;
    public int Minutes;
    bool played = false;


    private int RandomAnimal()
    {
        var id = -1;

        do
        {
            // Rerolls so the same animal does not appear twice in a row when there is more than
            // one.
            id = Random.Range(0, Animals.Count);
        } while (id == lastAnimalId && Animals.Count > 1);

        lastAnimalId = id;

        for (int i = 0; i < Animals.Count; i++)
        {
            if (i == id)
            {
                Animals[i].gameObject.SetActive(true);
            }
            else
            {
                Animals[i].gameObject.SetActive(false);
            }
        }
        
        return id;

    }

    protected override void Update()
    {
        var min = System.DateTime.Now.Minute;
        // Minutes must be non-zero. With 15, the clock fires once each at minutes 0, 15, 30 and
        // 45; played stops repeats within that minute and clears in the next one.
        if (min % Minutes == 0)
        {
            if (!played)
            {
                PlayKuckuck();
                played = true;
            }
        }
        else
        {
            played = false;
        }
        base.Update();
    }
}
