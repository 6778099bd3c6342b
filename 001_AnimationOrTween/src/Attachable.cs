/*
 * Attaches this effect object to bones on a target that carries AttachPoints components, choosing
 * bones by the configured attach point kind. AttachTo stores the target and the stick flag, then
 * AttachToParent asks GetAttachBones for matching bones. The first bone receives this object, and
 * each further bone receives a clone, which is recorded in Duplicates. If no bones can be found,
 * or a bone slot is null, the object goes on the target root instead. SetLifetime later tears down
 * the clones and this object after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Effects/Attachable")]
public class Attachable : MonoBehaviour
{
    [SerializeField]
    Util.AttachPoint AttachmentPoint;
    [SerializeField]
    private Vector3 Offset;
    [HideInInspector]
    public List<GameObject> Duplicates;
    private GameObject attachTo = null;
    bool makeChild = true;

    /// <summary>
    /// preserveRotation is not used.
    /// </summary>
    public void AttachTo(GameObject attachTo, bool stickToObj = true, bool preserveRotation = true)
    {
        this.attachTo = attachTo;
        this.makeChild = stickToObj;
        AttachToParent();
    }

    // Parent childTransform under parentTransform and keep its local position & rotation,
    // with the offset added to the position
    private void ParentObject(Transform parentTransform, Transform childTransform)
    {
        // Get current local position and rotation
        Vector3 pos = childTransform.localPosition;
        Quaternion rot = childTransform.localRotation;
        // Store current parent in case reparenting is not allowed
        Transform storeParent = childTransform.parent;
        // Change parent to new parent transform
        childTransform.parent = parentTransform;
        // Restore prior local position and rotation
        childTransform.localRotation = Quaternion.identity;
        childTransform.localPosition = Vector3.zero;
        // Setting the parent keeps the world pose. The local position and rotation are therefore
        // re-applied, so the old local values now hold relative to the new parent, with Offset
        // added.
        childTransform.localPosition = pos + Offset;
        childTransform.localRotation = rot;
        // If reparenting is not allowed, re-assign parent
        if (!makeChild)
        {
            // Moving back to the old parent keeps the world pose computed under the new one. The
            // object is placed at the bone once but does not follow it.
            childTransform.parent = storeParent;
        }
    }

    private void AttachToParent()
    {
        Transform thisTransform = this.transform;
        List<GameObject> attachBones = GetAttachBones();

        //if the model doesn't have a bone like this, attach it to the root ("attachable")!
        if (attachBones == null)
        {
            Debug.LogWarning("Attachable: No appropriate bones found in parent on " + this.name + ", attaching to root", this);
            ParentObject(attachTo.transform, thisTransform);
            return;
        }


        var foundFirstBone = false;

        foreach (var attachBone in attachBones)
        {
            // Only the first entry moves this object. For example, three matching bones give this
            // object on bone one and clones on bones two and three.
            if (!foundFirstBone) 
            {
                if (attachBone == null)
                {
                    Debug.LogWarning("Attachment bone for attach point [" + AttachmentPoint + "] not set on " + this.name + ", attaching to root", this);
                    ParentObject(attachTo.transform, thisTransform);
                }
                else
                {
                    ParentObject(attachBone.transform, thisTransform);
                }
                foundFirstBone = true;
            }
            else
            {
                DuplicateOnBone(attachBone); 
            }
        }
    }

    private void DuplicateOnBone(GameObject parent)
    {
        var dupGo = Instantiate(this.gameObject) as GameObject;
        if (parent != null)
        {
            ParentObject(parent.transform, dupGo.transform);
        }
        else
        {
            Debug.LogWarning("Attachment bone for attach point [" + AttachmentPoint + "] not set, attaching to root");
            ParentObject(attachTo.transform, dupGo.transform);
        }

        Duplicates.Add(dupGo);
    }

    public List<GameObject> GetAttachBones()
    {
        // Object origin needs no AttachPoints lookup, because the target itself is the single
        // bone.
        if (AttachmentPoint == Util.AttachPoint.Particle_ObjectOrigin)
        {
            var result = new List<GameObject>();
            result.Add(attachTo.gameObject);
            return result;
        }

        if (attachTo == null)
        {
            Debug.LogWarning("Attachable objects should be parented to an object with attach points");
            return null;
        }

        // Bones from every AttachPoints component under the target are concatenated in the order
        // the components are returned, so the first component's first bone receives this object.
        AttachPoints[] attachPoints = attachTo.GetComponentsInChildren<AttachPoints>();
        if (attachPoints == null || attachPoints.Length == 0)
        {
            Debug.LogWarning("No attach point components on parent obj: " + attachTo.name);
            return null;
        }

        var result2 = new List<GameObject>();
        foreach (var ap in attachPoints)
        {
            if (ap != null)
            {
                var apList = ap.AttachPointDictionary[AttachmentPoint];
                result2.AddRange(apList);
            }
        }
        return result2;
    }

    public void SetLifetime(float lifetimeMS)
    {
        StartCoroutine(UpdateAttachableLife(lifetimeMS));
    }

    private IEnumerator UpdateAttachableLife(float lifetimeMS)
    {
        // The lifetime is given in milliseconds, so 1500 waits 1.5 seconds. Clones are torn down
        // before this object.
        yield return new WaitForSeconds(lifetimeMS / 1000f);
        foreach (var dup in Duplicates)
        {
            Util.DestroyAndDetachParticleEmittersRecursively(dup.transform);
        }

        Util.DestroyAndDetachParticleEmittersRecursively(transform);
    }
}
