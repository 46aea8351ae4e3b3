/*
 * Sends "Die" with 1f to a Player-tagged collider that enters, unless the player is occupied.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour {

    void OnTriggerEnter(Collider col) {
        if(col.transform.tag == "Player" && !GameManager.Instance.PlayerOccupied)
            col.SendMessage("Die", 1f);
	}
}
