/*
 * Test harness that on Start spawns the cast-effect prefab and attaches every Attachable in it to
 * the caster, with stickToObj and preserveRotation set. It then aims the prefab's EffectComplex at
 * the target at testSpeed, logging a warning for whichever step does not apply.
 */
using UnityEngine;

internal class PARTICLE_TEST : MonoBehaviour
{
    [SerializeField]
    private GameObject onCastEffectPrefab;

    [SerializeField]
    private GameObject caster;

    [SerializeField]
    private GameObject target;

    /// <summary>
    /// Passed to SetTarget together with the target; it defaults to 5.
    /// </summary>
    [SerializeField]
    private float testSpeed = 5;

    private void Start()
    {

        // setup OnCast Effect
        GameObject onCastEffect = (GameObject)GameObject.Instantiate(this.onCastEffectPrefab);
        Attachable[] attachables = onCastEffect.GetComponentsInChildren<Attachable>();
        if (attachables != null)
        {
            foreach (Attachable a in attachables)
            {
                a.AttachTo(this.caster, stickToObj: true, preserveRotation: true);
            }
        }
        else
        {
            Debug.LogWarning("OnCast Effect is not attachable");
        }


        // GetComponent looks only at the root of the spawned instance, unlike the child search
        // above.
        EffectComplex particleComplex = onCastEffect.GetComponent<EffectComplex>();
        if (particleComplex != null)
        {
            particleComplex.SetTarget(this.target, this.testSpeed);
        }
        else
        {
            Debug.LogWarning("OnCast Effect is not a particle complex");
        }
    }

}
