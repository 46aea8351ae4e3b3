/*
 * A perch that registers with the nearest CrowZone at Start and holds at most one occupant. Crows
 * claim it with OccupySitLocation and free it with UnoccupySitLocation. IsFree also turns false
 * once the perch is deactivated. When canBeDisturbed is set, a player- or enemy-layer collider
 * entering its trigger kicks out the sitting crow and becomes the stored occupant until it leaves.
 * With destroyOnDisturb, a kick deactivates the perch for good.
 */
using UnityEngine;

public class CrowSitLocation : MonoBehaviour {

    private GameObject currentBird;

    private CrowZone myZone;
    public CrowZone MyZone
    {
        get { return myZone; }
    }

    public bool dropDownOnDeparture;
    public bool canBeDisturbed;
    public bool destroyOnDisturb;
    public bool disallowRandomDepartures;

    private bool deactivated;

    void Start()
    {
        // Chooses the zone at the smallest squared distance. With no zones, myZone stays null and
        // the perch is never registered.
        CrowZone[] zones = Object.FindObjectsOfType<CrowZone>();

        if(zones.Length > 0)
        {
            //get closest
            float closestDist = float.MaxValue;
            int closestIndex = 0;
            for (int i = 0; i < zones.Length; i++)
            {
                float curDist = (zones[i].transform.position - this.transform.position).sqrMagnitude;
                if (curDist < closestDist)
                {
                    closestDist = curDist;
                    closestIndex = i;
                }
            }

            myZone = zones[closestIndex];

            myZone.AddSitLocation(this);
        }
       
    }

    /// <summary>
    /// Returns false and keeps the existing occupant when the perch is already taken.
    /// </summary>
    public bool OccupySitLocation(GameObject newBird)
    {
        if (this.currentBird == null)
        {
            this.currentBird = newBird;
            return true;
        }
        else
            return false;
    }

    public void UnoccupySitLocation()
    {
        this.currentBird = null;
    }

    public bool IsFree()
    {
        return this.currentBird == null && !this.deactivated;
    }

    /// <summary>
    /// Only a CrowLogic occupant is told to leave, and only that case can deactivate the perch; any
    /// other occupant is just cleared.
    /// </summary>
    private void KickOutOccupant()
    {
        if (currentBird != null)
        {
            CrowLogic crow = currentBird.GetComponent<CrowLogic>();
            if (crow != null)
            {
                crow.KickOutFromSitLocation();

                if(destroyOnDisturb)
                {
                    this.deactivated = true;
                }
            }
            currentBird = null;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if(canBeDisturbed)
        {
            if (col.gameObject.layer == LayersAndTags.Player_Layer || col.gameObject.layer == LayersAndTags.Enemy_Layer)
            {
                KickOutOccupant();
                // Storing the intruder as the occupant makes IsFree false, so no crow is given the
                // perch while a player or enemy is inside.
                currentBird = col.gameObject;
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if(canBeDisturbed)
        {
            if (col.gameObject.layer == LayersAndTags.Player_Layer || col.gameObject.layer == LayersAndTags.Enemy_Layer)
            {
                // Only the collider stored as the occupant releases the perch when it exits.
                if (col.gameObject == currentBird)
                {
                    KickOutOccupant();
                }
            }
        }
    }
}
