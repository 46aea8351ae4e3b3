/*
 * Animates a dissolve shader value on every material of the child renderers. MultipleMaterial
 * gathers these material instances so one call sets a property on all of them. Each
 * TriggerDissolve overload ends in one that stores the direction and duration, writes the hit
 * point as _HitPos, stops any running animation and starts a new coroutine. That coroutine ramps
 * _DissolveValue over CompletionTime. Start fills the material list, so triggers before Start
 * reach no materials.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DissolveEffect : MonoBehaviour
{
    private class MultipleMaterial
    {
        List<Material> materials = new List<Material>();
        public void Add(Material material)
        {
            materials.Add(material);
        }
        public void Add(Renderer[] renderers)
        {
            foreach (Renderer r in renderers)
            {
                // Renderer.materials returns per-renderer instances; that is why OnDestroy
                // destroys them.
                materials.AddRange(r.materials);
            }
        }

        internal void SetFloat(string name, float value)
        {
            foreach (Material material in materials)
            {
                material.SetFloat(name, value);
            }
        }

        internal void SetVector(string name, Vector4 value)
        {
            foreach (Material material in materials)
            {
                material.SetVector(name, value);
            }
        }

        internal void Destroy()
        {
            foreach (Material material in materials)
            {
                Object.Destroy(material);
            }
        }
    }

    private MultipleMaterial _dissolveMaterial = new MultipleMaterial();
    public GameObject effectOrigin;
    public float CompletionTime = 1;
    public bool revert = true;
    public float MaxDissolveValue = 1;
    
    private Coroutine routine;
    private bool running;

    void Start()
    {
                
        float dissolveValue = 0;

        _dissolveMaterial.Add(GetComponentsInChildren<Renderer>());
        _dissolveMaterial.SetFloat("_DissolveValue", dissolveValue);        
    }

    void OnDestroy()
    {
        _dissolveMaterial.Destroy();
    }

    public void Reset()
    {
        // Writes the starting value for the stored direction: 0 when revert is set,
        // MaxDissolveValue otherwise.
        _dissolveMaterial.SetFloat("_DissolveValue", revert ? 0 : 1.0f * MaxDissolveValue);
    }

    public void TriggerDissolve(bool revert)
    {
        TriggerDissolve(CompletionTime, revert);
    }
    public void TriggerDissolve(float duration = 1, bool revert = false)
    {
        TriggerDissolve(effectOrigin != null ? effectOrigin.transform.position : transform.position, duration, revert);
    }

    public void TriggerDissolve(Vector3 hitPoint, float duration = 1, bool revert = false)
    {
        // These values persist, so a later TriggerDissolve(bool) call reuses this duration.
        this.revert = revert;
        this.CompletionTime = duration;
        _dissolveMaterial.SetVector("_HitPos", new Vector4(hitPoint.x, hitPoint.y, hitPoint.z, 1));
        
        // Stops the earlier animation so two coroutines never write the value at once.
        if(running)
            StopCoroutine(this.routine);
        routine = StartCoroutine(DissolveRoutine());
    }

    /// <summary>
    /// A linear ramp clamped to 0..1: revert goes from 0 up to MaxDissolveValue, otherwise from
    /// MaxDissolveValue down to 0. For example, with Max 1 and CompletionTime 2, at 0.5 s without
    /// revert, delta is 0.25 and the value is 0.75.
    /// </summary>
    IEnumerator DissolveRoutine()
    {
        running = true;

        float duration = 0;

        float value = revert ? 0 : 1.0f * MaxDissolveValue;
        _dissolveMaterial.SetFloat("_DissolveValue", value);

        while (true)
        {
            float delta = duration / CompletionTime;
            value = Mathf.Clamp01((revert ? delta : 1.0f - delta) * MaxDissolveValue);
            _dissolveMaterial.SetFloat("_DissolveValue", value);

            // The final value is written before this check, so the end state is always applied.
            if (duration >= CompletionTime)
            {
                break;
            }

            // Waits for the end of the frame, then adds that frame's deltaTime to the elapsed
            // time.
            yield return new WaitForEndOfFrame();
            duration += Time.deltaTime;
        }

        running = false;
    }
}
