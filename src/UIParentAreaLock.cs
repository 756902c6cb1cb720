/*
 * Runs a number puzzle: the display spells out the solution in localized words, and the player
 * must enter it as digits on a keypad. Init locates the display text, the digit slots and the
 * keypad buttons by child object name, loads the word list and draws a first solution.
 * OnKeyBoardClick fills slots left to right and calls Validate, which either schedules OnSuccess
 * after the success animation or leads to a reshuffle on a wrong full entry. Pending flags block
 * input while a delayed shuffle or success is queued.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Animator))]
public class UIParentAreaLock : MonoBehaviour
{
    /// <summary>
    /// Keypad index of the delete key; indices 0 to 8 enter the digits 1 to 9, and index 9 enters
    /// 0.
    /// </summary>
    private const int KEY_RETURN = 10;

    private const string ANIM_TRIGGER_POP_UP = "PopUp";
    private const string ANIM_TRIGGER_SHAKE = "Shake";
    private const string ANIM_TRIGGER_SUCCESS = "Success";

    private const float ANIM_DELAY_SHUFFLE = 0.75f;
    private const float ANIM_DELAY_SUCCESS = 0.75f;

    private static string[] TEXT_NUMBERS;

    public UnityEvent OnBackButtonClickEvent;
    public UnityEvent OnSolvedEvent;

    public string this[int index]
    {
        get
        {
            return m_Numbers[index].text;
        }
        set
        {
            m_Numbers[index].text = value;
        }
    }

    public int NumberCount
    {
        get
        {
            return m_Numbers.Length;
        }
    }

    private Text[] m_Numbers;
    private Text m_TextSolution;
    private Button[] m_KeyBoardButtons;

    private int m_CurrentNumber;
    private int[] m_Solution;

    private Animator m_Animator;

    private bool m_Initialized;
    private bool m_PendingShuffle;
    private bool m_PendingSuccess;

    public void Init()
    {
        Button bBack = GetComponentInChildren<Button>(true);
        bBack.onClick.RemoveAllListeners();
        bBack.onClick.AddListener(() =>
        {
            Shuffle();
            
            if (OnBackButtonClickEvent != null)
                OnBackButtonClickEvent.Invoke();
        });

        // TEXT_NUMBERS is indexed by digit value, so the localized list needs at least ten
        // comma-separated entries to cover digits up to 9; spaces are stripped before splitting.
        TEXT_NUMBERS = LS_LocalizationManager.Instance().GetText("parent_area_lock_numbers").Replace(" ", string.Empty).Split(',');

        RectTransform[] eRects = GetComponentsInChildren<RectTransform>(true);

        {
            m_TextSolution = eRects.First(t => t.name.Equals("Display")).GetComponentsInChildren<Text>(true).First(t => t.name.Equals("Text_Numbers"));
            m_Numbers = eRects.First(t => t.name.Equals("Numbers")).GetComponentsInChildren<Text>(true);
            m_KeyBoardButtons = eRects.First(t => t.name.Equals("Keyboard")).GetComponentsInChildren<Button>(true);
        }

        m_KeyBoardButtons.ForEach((b, i) =>
        {
            b.onClick.RemoveAllListeners();
            // Each button's position i in the child order becomes its key id, so the keypad layout
            // among the children defines the digit mapping.
            b.onClick.AddListener(() => OnKeyBoardClick(i));
        });

        m_Animator = GetComponent<Animator>();

        Shuffle();

        m_Initialized = true;

        if (gameObject.activeInHierarchy)
        {
            OnEnable();
        }
    }

    public void OnEnable()
    {
        if (!m_Initialized)
        {
            return;
        }

        m_Animator.SetTrigger(ANIM_TRIGGER_POP_UP);
    }

    public void OnKeyBoardClick(int id)
    {
        AudioEffectManager.Instance.PlayAudioEffect(AudioEffectManager.Instance.DefaultIconBtnTab);

        if (m_PendingShuffle || m_PendingSuccess)
        {
            return;
        }

        if (id == KEY_RETURN)
        {
            if (!PreviousNumber())
            {
                m_Animator.SetTrigger(ANIM_TRIGGER_SHAKE);
            }

            // After stepping back, the slot that is now current is cleared; at slot 0 the shake
            // plays instead and slot 0 itself is cleared.
            this[m_CurrentNumber] = string.Empty;
        }
        else
        {
            if (m_CurrentNumber < NumberCount) SetNumber(m_CurrentNumber, id == 9 ? 0 : id + 1);

            // Validate returns false until the last slot is filled, so the cursor advances.
            // Reaching NumberCount means a full entry was wrong, so the pad shakes and reshuffles
            // after the animation.
            if (!Validate())
            {
                NextNumber();

                if (m_CurrentNumber == NumberCount)
                {
                    m_Animator.SetTrigger(ANIM_TRIGGER_SHAKE);
                    ShuffleDelayed(ANIM_DELAY_SHUFFLE);
                }
            }
        }
    }

    private void OnSuccess()
    {
        m_PendingSuccess = false;
        Shuffle();

        if (OnSolvedEvent != null)
            OnSolvedEvent.Invoke();
    }

    public void Clear()
    {
        m_Numbers.ForEach((n) => n.text = string.Empty);
        SetCurrentNumber(0);
    }

    public void Shuffle()
    {
        m_PendingShuffle = false;

        Clear();

        // The solution is drawn from the digits 1 to 9 and cut to NumberCount, so 0 never appears
        // in it and the slot count must not exceed nine.
        m_Solution = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }.Shuffle().Take(NumberCount).ToArray();

        UpdateSolution();
    }

    public void ShuffleDelayed(float delay = ANIM_DELAY_SHUFFLE)
    {
        m_PendingShuffle = true;
        Invoke("Shuffle", delay);
    }

    public void SetNumber(int index, int value)
    {
        this[index] = value.ToString();
    }

    public int GetNumber(int index)
    {
        return int.Parse(this[index]);
    }

    public bool Validate()
    {
        // Checks only once the cursor sits on the last slot; with four slots, for example, cursor
        // 3 compares all four entries against m_Solution.
        if (m_CurrentNumber < NumberCount - 1) return false;

        bool eSolved = true;

        for (int i = 0; i < NumberCount; i++)
        {
            if (GetNumber(i) == m_Solution[i])
            {
                continue;
            }

            eSolved = false;
            break;
        }

        if (eSolved)
        {
            m_PendingSuccess = true;

            Invoke("OnSuccess", ANIM_DELAY_SUCCESS);
            m_Animator.SetTrigger(ANIM_TRIGGER_SUCCESS);
        }
        else
        {
            if (m_CurrentNumber < NumberCount) return false;
            
            Shuffle();
        }

        return true;
    }

    private void SetCurrentNumber(int value)
    {
        m_CurrentNumber = value;
    }

    private bool NextNumber()
    {
        if (m_CurrentNumber == NumberCount) return false;

        SetCurrentNumber(m_CurrentNumber + 1);

        return true;
    }

    private bool PreviousNumber()
    {
        if (m_CurrentNumber == 0) return false;

        SetCurrentNumber(m_CurrentNumber - 1);

        return true;
    }

    private void UpdateSolution()
    {
        // Joins the words with ", " between them; for example, solution 3, 1, 5 shows the
        // localized words for three, one and five.
        m_TextSolution.text = m_Solution.Select(GetIntAsWord).Aggregate((c, n) => c += ", " + n);
    }

    private string GetIntAsWord(int value)
    {
        return TEXT_NUMBERS[value];
    }
}
