/*
 * Spins this transform about Z at BaseSpeed times speedMlp turns per second. speedMlp eases toward
 * the value given to SetSpeed over about 0.2 s. With the defaults that is a quarter turn per
 * second in the negative Z direction.
 */
using UnityEngine;

public class ImageSpinner : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        // 360 degrees times frame time times the speed gives this frame's step in degrees.
        this.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles + new Vector3(0f, 0f, 360f) * Time.deltaTime * this.BaseSpeed * this.speedMlp);
        this.speedMlp = Mathf.SmoothDamp(this.speedMlp, this.targetspeed, ref this.referencevelocity, 0.2f);
	}

    public void SetSpeed( float speed) {
        this.targetspeed = speed;
    }

    /// <summary>
    /// Velocity state that SmoothDamp carries from one frame to the next.
    /// </summary>
    float referencevelocity;
    public float BaseSpeed = -0.25f;
    float targetspeed = 1f;
    float speedMlp = 1f;
}
