using UnityEngine;

namespace Player
{
	/// <summary>
	/// Stands in for what an animation clip does at its end: its event function is sent to the animator's object (as Unity
	/// calls a clip's event), and a clip that animates the object's active flag switches it off.
	/// </summary>
	public class ClipEvent : StateMachineBehaviour
	{
		public string Message;
		public object Argument;
		public bool Deactivate;
		bool done;

		public static ClipEvent Of(string message, object argument = null)
		{
			var e = CreateInstance<ClipEvent>();
			e.Message = message;
			e.Argument = argument;
			return e;
		}

		public static ClipEvent HideAtEnd()
		{
			var e = CreateInstance<ClipEvent>();
			e.Deactivate = true;
			return e;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { done = false; }

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (stateInfo.normalizedTime >= 1f) Fire(animator);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { Fire(animator); }

		void Fire(Animator animator)
		{
			if (done) return;
			done = true;
			if (Message != null) animator.gameObject.SendMessage(Message, Argument);
			if (Deactivate) animator.gameObject.SetActive(false);
		}
	}

	/// <summary>Stands in for a clip that moves its object from one local position to another over the clip's length.</summary>
	public class ClipMove : StateMachineBehaviour
	{
		public Vector3 From, To;

		public static ClipMove Of(Vector3 from, Vector3 to)
		{
			var m = CreateInstance<ClipMove>();
			m.From = from;
			m.To = to;
			return m;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { animator.transform.localPosition = From; }
		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { animator.transform.localPosition = Vector3.Lerp(From, To, stateInfo.normalizedTime); }
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { animator.transform.localPosition = To; }
	}

	/// <summary>Stands in for a clip that animates a child's active flag: shown from the clip's first frame, or hidden at its end.</summary>
	public class ClipShowChild : StateMachineBehaviour
	{
		public string Child;
		public bool Show;

		public static ClipShowChild Of(string child, bool show)
		{
			var c = CreateInstance<ClipShowChild>();
			c.Child = child;
			c.Show = show;
			return c;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { if (Show) animator.transform.Find(Child).gameObject.SetActive(true); }
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { if (!Show) animator.transform.Find(Child).gameObject.SetActive(false); }
	}
}
