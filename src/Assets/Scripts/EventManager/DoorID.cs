using UnityEngine;

//Gives a door its ID, so the save file can remember that it was opened
public class DoorID : MonoBehaviour {
	public int ID;

	public void DoorOpened() {
		SaveManager.ReadSaveFile().UnlockDoorOpened(ID);
	}
}
