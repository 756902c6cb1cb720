/*
 * Tweens the animator's MouthPosition float over FadeTime whenever Smiling is set: true runs it
 * from 0 to 1, false from 1 to 0.
 */
using UnityEngine;

public class Smile : StateMachineBehaviour
{
    public TweenRunner<FloatTween> runner;
    private FloatTween tween;
    private Animator animator;

    public float FadeTime;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Setting Smiling depends on this having run first, because the tween and the animator are
        // only assigned here.
        tween = new FloatTween();
        tween.duration = FadeTime;
        tween.AddOnChangedCallback(SetSmiling);
        this.animator = animator;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }

    private bool smiling;
    public bool Smiling
    {
        get { return smiling; }
        set { setSmiling(value); }
    }

    void setSmiling(bool value)
    {
        smiling = value;
        if (runner == null)
        {
            // The runner is created on first use and bound to GameManager.Instance.
            runner = new TweenRunner<FloatTween>();
            runner.Init(GameManager.Instance);
        }

        StartSmiling(value);
    }

    void SetSmiling(float value)
    {
        animator.SetFloat("MouthPosition", value);
    }


    void StartSmiling(bool smile)
    {
        tween.startFloat = smile ? 0 : 1;
        tween.targetFloat = smile ? 1 : 0;
        runner.StartTween(tween);
    }
}
