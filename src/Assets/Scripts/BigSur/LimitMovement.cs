/*
 * While a listed target is inside this trigger, it asks the target's Player component to limit
 * movement. If there is no Player, it asks the target's MovementBiped instead. The limit is lifted
 * when the target leaves. area holds the objects currently inside. A repeated enter does nothing,
 * and exits of objects that were never limited are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class LimitMovement : MonoBehaviour {
	public List<GameObject> targets;

	List<GameObject> area = new List<GameObject>();

	void OnTriggerEnter(Collider col) {
		// Objects not in targets are ignored. Exit only checks area, which only ever holds
		// targets.
		if(!targets.Contains(col.gameObject))
			return;
		
		if(!area.Contains(col.gameObject)) {
			area.Add(col.gameObject);
			Player play = col.gameObject.GetComponentInChildren<Player>();
			// Player comes first; MovementBiped is only looked up when no Player is found in the
			// children.
			if(play != null) {
				play.LimitMovement(true);
			} else {
				MovementBiped bip = col.gameObject.GetComponentInChildren<MovementBiped>();
				if(bip != null) {
					bip.LimitMovement(true);
				}
			}
		}
	}

	void OnTriggerExit(Collider col) {
		if(area.Contains(col.gameObject)) {
			area.Remove(col.gameObject);
			Player play = col.gameObject.GetComponentInChildren<Player>();
			if(play != null) {
				play.LimitMovement(false);
			} else {
				MovementBiped bip = col.gameObject.GetComponentInChildren<MovementBiped>();
				if(bip != null) {
					bip.LimitMovement(false);
				}
			}
		}
	}
}
