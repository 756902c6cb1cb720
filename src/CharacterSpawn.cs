/*
 * A component with an empty Awake and no other behaviour.
 */
using UnityEngine;

public class CharacterSpawn : MonoBehaviour
{
	private void Awake()
	{
	}
}
