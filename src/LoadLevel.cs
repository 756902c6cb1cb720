/*
 * Entry points that load a house level through GameManager or move the House one floor. A HouseID
 * of 0 is treated as 1 before loading.
 */
using UnityEngine;

public class LoadLevel : MonoBehaviour {
	public bool Up;
	
	public int HouseID;
	public LevelPosition Position;

	public void Load() {
		if (HouseID == 0) {
			HouseID = 1;
		}
		Singleton<GameManager>.Instance.HouseID = HouseID;
		Singleton<GameManager>.Instance.LevelManger.LoadLevel(HouseID, Position);
	}

	public void LoadEtageAdditive(int level) {
		
	}

	public void NextFloor(bool up) {
		if (up) {
			House.Instance.Up();
		}
		else {
			House.Instance.Down();
		}
	}

	public void Click() {
		NextFloor(Up);
	}

	/// <summary>
	/// Only a dropped Character that is not a visitor triggers the floor change.
	/// </summary>
	public void CharacterDrop(Element elem) {
		if (elem is Character && !elem.GetComponent<Character>().IsVisitor) {
			NextFloor(Up);
		}
	}
}
