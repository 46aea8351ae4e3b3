/*
 * Speed values that OnRails.Initialize copies into a changer point for the child this sits on.
 */
using UnityEngine;



public class RailPointHelper : MonoBehaviour
{
    [Range(0.1f, 1.0f)]
    public float ConstantWalk = 0.3f;
    public float ConstantSprint = 0.0f;
    public float ControllableWalk;
    public float ControllableSprint;
    public float delay = 0.0f;



   
}
