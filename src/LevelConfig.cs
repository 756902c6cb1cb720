/*
 * Asset holding per-level settings read by Level: house ID, position, navigation bar items with
 * their enable flags, main volume and confirmation particle.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelConfig", menuName = "Leve/Create LevelConfig")]
public class LevelConfig : ScriptableObject {
	public int HouseID;
	public LevelPosition LevelPosition;
	public List<ItemConfig> NavigationBar = new List<ItemConfig>();
	public List<bool> EnableItem = new List<bool>();

	public float MainVolumne;

	public ParticleSystem ConfirmationParticle;
}
