/*
 * Finds the Level on this object or an ancestor the first time Get is read, and caches it. After
 * one failed search, notFound blocks further searches, so each later read only logs and returns
 * null.
 */
using UnityEngine;

public class FindLevel : MonoBehaviour {
	[SerializeField]
	private Level level;

	private bool notFound;

	public Level Get {
		get {
			if (level == null && !notFound) 
				level = FindParent();
			
			if (level == null) {
				Debug.Log("LevelToLoad is Missing");
				notFound = true;
			}
			
			return level;
		}
	}

	Level FindParent() {
		Level levelComponent = null;
		Transform transform = this.transform;

		// When no ancestor has a Level, transform eventually becomes null, the next call throws,
		// and the catch returns null.
		try {
			do {
				levelComponent = transform.GetComponentInParent<Level>();
				if (levelComponent == null)
					transform = transform.parent;
			} while (levelComponent == null);

			return levelComponent;
		} catch {
			return null;
		}
	}
}
