/*
 * Marks a region crows fly in. It holds the perches that registered with it and a static current
 * zone shared by all crows. The current zone becomes whichever zone trigger the player entered
 * last. Until then, the first zone to start with no current zone picks the one nearest the
 * Player-tagged object.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowZone : MonoBehaviour {

    public GameObject flyCenter;
    public float flyRadius = 10.0f;

    private List<CrowSitLocation> sitLocations = new List<CrowSitLocation>();
    private static CrowZone currentZone = null;
    public static CrowZone CurrentZone { get { return currentZone; } }

    void Start()
    {
        if(flyCenter == null)
        {
            // Without an assigned fly center, the first child is used, so the object needs at
            // least one child.
            flyCenter = transform.GetChild(0).gameObject;
        }
        // Runs only while no zone is current, so later zones starting up do not override the
        // choice.
        if(currentZone == null)
        {
            currentZone = this.FindZoneClosestToPlayer();
        }
    }

    public void AddSitLocation(CrowSitLocation location)
    {
        sitLocations.Add(location);
    }

    /// <summary>
    /// Returns the first free perch in registration order, or null if every perch is taken or
    /// deactivated.
    /// </summary>
    public CrowSitLocation GetFreeSitLocation()
    {
        for (int i = 0; i < sitLocations.Count; i++)
        {
            if(sitLocations[i].IsFree())
            {
                return sitLocations[i];
            }
        }

        return null;
    }

    private CrowZone FindZoneClosestToPlayer()
    {
        //called when there is no zone active, finds the zone closest to the player
        CrowZone retVal = this;
        CrowZone[] zones = Object.FindObjectsOfType<CrowZone>();

        float closestDist = float.PositiveInfinity;
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        // With no Player-tagged object, falls back to the first zone found, or null if there are
        // none.
        if(player == null)
        {
            if(zones.Length > 0)
            {
                return zones[0];
            }
            return null;
        }

        for (int i = 0; i < zones.Length; i++)
        {
            float zoneDist = (zones[i].transform.position - player.transform.position).sqrMagnitude;
            if(zoneDist < closestDist)
            {
                closestDist = zoneDist;
                retVal = zones[i];
            }
        }
        return retVal;
    }

    void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.tag == LayersAndTags.Player_Tag)
        {
            currentZone = this;
        }
    }

    void OnDestroy()
    {
        // Clearing the static stops crows from using a destroyed zone. It stays null until the
        // player enters another zone's trigger or another zone starts.
        if(currentZone == this)
        {
            currentZone = null;
        }
    }
}
