/*
 * Run fires the fire and egg animator triggers and marks an attached TutorialElement as used;
 * dropping behaves as in the base Element.
 */
using UnityEngine;

public class Ofen : Element {
	public Animator Fire;
	public Animator Egg;

	public override void OnDrop(Element element) {
		base.OnDrop(element);
	}

	public void Run() {
		Fire.SetTrigger("fire");
		Egg.SetTrigger("heizen");

		TutorialElement elem = gameObject.GetComponent<TutorialElement>();
		if (elem != null)
			elem.ElementIsUsed();
	}
}
