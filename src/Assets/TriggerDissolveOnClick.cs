using UnityEngine;

//This script shows how another script can trigger the dissolve effect.
public class TriggerDissolveOnClick : MonoBehaviour
{
    Vector3 point;
    bool didHit;
    DissolveEffect targetEffect;

    void Update()
    {
        //If the left mouse is clicked...
        if(Input.GetMouseButton(0)){
            //the raycast struct, raycast of screen position...
            RaycastHit hit;
            // This runs every frame the button is held, so Reset repeats and point tracks the
            // cursor; the release uses the last stored hit.
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)){
				//The current hit position and the target effect are stored...
                targetEffect = hit.collider.gameObject.GetComponent<DissolveEffect>();
				//If there is a target effect...
                if(targetEffect != null){
                    didHit = true;
                    point = hit.point;
				    //The object is then reset through the targeted effect...
				    targetEffect.Reset ();
                }
            }
        }
        //If the left mouse click is released...
        if(didHit && targetEffect != null && Input.GetMouseButtonUp(0)){
			//The dissolve is triggered through the target effect.
            targetEffect.TriggerDissolve(point, 1f, false);
            // Cleared so that later releases trigger only after a fresh hit on a DissolveEffect.
            didHit = false;
        }
    }
}
