/*
 * Holds one resolution button's references, plus the resolution it shows and its index in the
 * resolution list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResolutionButtonInfo : MonoBehaviour
{
    public Button button;
    public Text textField;
    public Resolution resolution;
    public int index;
}
