/*
 * Creates one child instance of CharacterPrefab under this object when Setup first runs.
 */
using UnityEngine;

public class CharacterRenderer : MonoBehaviour {

	public GameObject CharacterPrefab;
	GameObject character;
	public Camera RenderCamera;
	
	public Character SpritePrefab;

	public void Setup()
	{
		// The null check makes repeated Setup calls reuse the first instance.
		if (character == null) {
			character = Instantiate(CharacterPrefab, transform);
		}
	}


}
