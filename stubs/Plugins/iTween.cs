// Replacement for the iTween plug-in, written for this project: MoveTo / MoveFrom move a GameObject's world position over time (ease-out), as src calls them.
using UnityEngine;

/// <summary>One running move, added to the moved object; it removes itself when done. A new move on the same object replaces the running one.</summary>
public class iTween : MonoBehaviour
{
	Vector3 from, to;
	float duration, elapsed;
	bool fromSet, running;

	/// <summary>Moves the object from where it is to the world position over the time.</summary>
	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Launch(target, position, time);
	}

	/// <summary>Puts the object at the world position at once and moves it back to where it was over the time.</summary>
	public static void MoveFrom(GameObject target, Vector3 position, float time)
	{
		if (target == null) return;
		Vector3 back = target.transform.position;
		target.transform.position = position;
		Launch(target, back, time);
	}

	static void Launch(GameObject target, Vector3 position, float time)
	{
		if (target == null) return;
		foreach (var old in target.GetComponents<iTween>()) { old.running = false; Destroy(old); }
		var tw = target.AddComponent<iTween>();
		tw.to = position;
		tw.duration = time;
		tw.running = true;
		if (time <= 0f) tw.Finish();
	}

	void Update()
	{
		if (!running) { Destroy(this); return; }
		if (!fromSet) { from = transform.position; fromSet = true; }
		elapsed += Time.deltaTime;
		if (elapsed >= duration) { Finish(); return; }
		transform.position = from + (to - from) * EaseOut(elapsed / duration);
	}

	void Finish()
	{
		transform.position = to;
		running = false;
		Destroy(this);
	}

	// ease-out: fast start, slow end (exponential), exactly 0 at 0 and 1 at 1
	static float EaseOut(float t)
	{
		if (t >= 1f) return 1f;
		return (1f - Mathf.Pow(2f, -10f * t)) / (1f - Mathf.Pow(2f, -10f));
	}
}
