/*
 * Clicking toggles the Animator's "open" flag, plays a sound, and tints the bug a random listed
 * color when opening; IsOpen and IsClosed start or stop the bug's flight only while the flag still
 * matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class BugsWindow : Element {

	private Animator anim;
	public Animator Bug;
	public SpriteRenderer BugSprite;
	bool wasOpen;
	public List<Color> Colors=new List<Color>();
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
	}

	public override void OnClick(Vector2 position) {
		wasOpen = anim.GetBool ("open");
		anim.SetBool ("open", !wasOpen);
		GetComponent<PlayAudio> ().AudioPlay ();
		if (anim.GetBool ("open")) {
			BugSprite.color = Colors [Random.Range (0, Colors.Count)];
		}
		base.OnClick (position);
	}

	public void IsOpen(){
		if (anim.GetBool ("open")) {
			Fly ();
		}
	}
	public void IsClosed(){
		if (!anim.GetBool ("open")) {
			ResetBug ();
		}
	}

	public void Fly(){
		// The integer overload excludes the upper bound, so "Random" is 0 or 1.
		Bug.SetInteger ("Random", Random.Range (0, 2));
		Bug.SetBool ("Fly", true);
	}
	public void ResetBug(){
		Bug.SetBool ("Fly",false);
	}

}
