/*
 * Attack clears the attack-ready flag and then waits AttackDuration seconds, summing frame times
 * at the end of each frame.
 */
using UnityEngine;
using System.Collections;

public class Weapon : MonoBehaviour
{
    bool canAttack = true;
    
    public float AttackDuration = 2.0f;
    public float Range = 2.0f;

    void Update ()
    {

    }
    
    protected virtual IEnumerator Attack()
    {
        float duration = 0.0f;
        canAttack = false;

        while (duration < AttackDuration)
        {
            yield return new WaitForEndOfFrame();

            duration += Time.deltaTime;
        }
    }
}
