/*
 * Holds two UnityEvents for an item-effect object, one run when its effect starts after spawning
 * and one run when the effect pauses; each event is created empty if unset, so invoking it never
 * meets null.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// アイテムの効果発動時に表示、効果を担うオブジェクトにアタッチするスクリプト
/// </summary>

public class ItemEffectCharacterSpawnObj : MonoBehaviour
{
    //スポーン時に呼び出すイベント
    public UnityEvent OnSpawnEvent;
    /// <summary>
    /// Listeners here run through OnPauseEffect.
    /// </summary>
    public UnityEvent OnPauseEffectEvent;
    // オブジェクトID
    public int id = -1;

    /// <summary>
    /// Events assigned in the Inspector are kept; only unset ones get an empty event.
    /// </summary>
    private void Awake()
    {
        if(OnSpawnEvent == null) OnSpawnEvent = new UnityEvent();
        if(OnPauseEffectEvent == null)  OnPauseEffectEvent = new UnityEvent();
    }

    private void OnDestroy()
    {
        Destroy(this);
    }

    /// <summary>
    /// With no listeners wired, invoking does nothing.
    /// </summary>
    public void OnSpawnedStartEffect()
    {
        if(OnSpawnEvent == null) OnSpawnEvent = new UnityEvent();
        if(OnSpawnEvent != null) OnSpawnEvent.Invoke();
    }

    public void OnPauseEffect()
    {
        if(OnPauseEffectEvent == null)  OnPauseEffectEvent = new UnityEvent();
        if(OnPauseEffectEvent != null) OnPauseEffectEvent.Invoke();
    }
}
