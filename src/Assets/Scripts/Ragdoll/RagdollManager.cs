/*
 * Swaps a live character for a pooled ragdoll that starts in the same pose. GoRagdoll picks
 * whichever of the full or LOD skeleton root is active, takes a RagdollType object from
 * GameObjectPool, and copies mesh setup onto it. It then matches its bones to the live pose, drops
 * both live roots to local y -1000, and applies the hit impulse. GoNormal and OnNetInstantiate
 * return the roots to local zero.
 */
using System;
using UnityEngine;

public class RagdollManager : HurtMonoBehavior
{
    public float ImpactMultiplier = 20;
    public EPooledObjectType RagdollType;
    public string standardString = string.Empty;
    public Transform TargetRoot;
    public Transform TargetRootLOD;
    public Transform ActiveRoot;
    public bool UseLodString;
    public string lodString = string.Empty;

    public void OnNetInstantiate()
    {
        ActiveRoot = TargetRoot;
        if (TargetRoot)
        {
            TargetRoot.gameObject.transform.localPosition = Vector3.zero;
        }
        if (TargetRootLOD)
        {
            TargetRootLOD.gameObject.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// TargetRoot must be assigned; only the LOD root is null-checked. Returns null if neither root
    /// is active.
    /// </summary>
    public GameObject GoRagdoll(Transform hitTransform, Vector3 ImpactVector)
    {
        if (TargetRoot.gameObject.activeSelf)
        {
            ActiveRoot = TargetRoot;
            // UseLodString becomes true when the full root is active and a LOD root exists, and
            // false when the LOD root is active. Otherwise it keeps its old value, and
            // SyncTransformsRecursive reads it.
            if (TargetRootLOD != null)
            {
                UseLodString = true;
            }
        }
        else if (TargetRootLOD && TargetRootLOD.gameObject.activeSelf)
        {
            ActiveRoot = TargetRootLOD;
            UseLodString = false;
        }
        else
        {
            Debug.Log("Ragdoll script not setup properly");
            return null;
        }

        var pop = Singleton<GameObjectPool>.Instance.GetPooledObject(RagdollType);

        var newDollMesh = pop.GetComponent<CharacterMeshManager>();

        // Mesh setup is copied only if the ragdoll has a CharacterMeshManager, and this object
        // then needs one too.
        if (newDollMesh != null)
        {
            var mesh = GetComponent<CharacterMeshManager>();
            mesh.CopyToRagdoll(newDollMesh);
        }

        // A root hidden in the hierarchy gives no usable pose, so this object's transform is used
        // instead.
        if (!ActiveRoot.gameObject.activeInHierarchy)
        {
            pop.transform.position = transform.position;
            pop.transform.rotation = transform.rotation;
        }
        else
        {
            pop.transform.position = ActiveRoot.transform.position;
            pop.transform.rotation = ActiveRoot.transform.rotation;
        }
        SyncTransformsRecursive(ActiveRoot, pop.transform, true);

        // The live roots are moved far below rather than deactivated, and GoNormal brings them
        // back.
        if (TargetRoot != null)
        {
            TargetRoot.gameObject.transform.localPosition = new Vector3(0, -1000, 0);
        }

        if (TargetRootLOD != null)
        {
            TargetRootLOD.gameObject.transform.localPosition = new Vector3(0, -1000, 0);
        }
        // Activated only after posing, so it appears in the matched pose.
        pop.SetActive(true);

        ApplyImpactForce(pop.transform, hitTransform, ImpactVector, ImpactMultiplier);
        return pop;
    }

    /// <summary>
    /// Every ragdoll body's velocity is cleared first, so motion from earlier pool use does not
    /// carry over. Impulses apply only when the impact vector's magnitude exceeds 1.
    /// </summary>
    public static void ApplyImpactForce(Transform newDoll, Transform hitTransform, Vector3 ImpactVector, float impactMultiplier)
    {
        Rigidbody[] rootAllDoll = newDoll.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rootAllDoll.Length; i++)
        {
            rootAllDoll[i].velocity = Vector3.zero;
            rootAllDoll[i].angularVelocity = Vector3.zero;
        }
        if (ImpactVector.sqrMagnitude > 1.0f)
        {
            if (hitTransform != null)
            {
                // Only a direct child with the hit bone's name gets the impulse, and only if it
                // has a Rigidbody.
                Transform newHitTransform = newDoll.FindChild(hitTransform.name);
                if (newHitTransform != null && newHitTransform.GetComponent<Rigidbody>() != null)
                {
                    newHitTransform.GetComponent<Rigidbody>().AddForce(ImpactVector*impactMultiplier, ForceMode.Impulse);
                }
            }
            else
            {
                // Without a hit bone every body is pushed with a random 0.5 to 1.5 scale. For
                // example, impact (0,2,0) at multiplier 20 gives 20 to 60 upward per body.
                for (int i = 0; i < rootAllDoll.Length; i++)
                {
                    rootAllDoll[i].AddForce(ImpactVector*impactMultiplier*UnityEngine.Random.Range(0.5f, 1.5f), ForceMode.Impulse);
                }
            }
        }
    }

    public void GoNormal()
    {
        // ActiveRoot is set by OnNetInstantiate and GoRagdoll, so this returns early only when
        // TargetRoot was unset there.
        if (ActiveRoot == null)
        {
            Debug.Log("Ragdoll script not setup properly");
            return;
        }
        if (TargetRoot != null)
        {
            TargetRoot.gameObject.transform.localPosition = Vector3.zero;
        }

        if (TargetRootLOD != null)
        {
            TargetRootLOD.gameObject.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Each target child without a SkinnedMeshRenderer is looked up by name among the source's
    /// direct children, after swapping lodString for standardString when UseLodString is set. A
    /// match copies its world pose and recurses. With no match, the same target is searched under
    /// each source child with foundMatch false, so the target isn't moved. That way a target
    /// "Spine" under the root still finds a source Spine nested under Hips.
    /// </summary>
    public void SyncTransformsRecursive(Transform source, Transform target, bool foundMatch)
    {
        if (foundMatch)
        {
            target.position = source.position;
            target.rotation = source.rotation;
        }

        int myChildCount = target.childCount;
        for (int i = 0; i < myChildCount; i++)
        {
            if (target.GetChild(i).GetComponent<SkinnedMeshRenderer>() == null)
            {
                Transform targetChild = target.GetChild(i);
                string strippedName = targetChild.name;
                if (UseLodString)
                {
                    strippedName = strippedName.Replace(lodString, standardString); //Lod version
                }
                Transform sourceChild = source.Find(strippedName);
                int sourceChildCount = source.childCount;

                if (sourceChild != null)
                {
                    SyncTransformsRecursive(sourceChild, targetChild, true);
                }

                if (sourceChild == null)
                {
                    for (int k = 0; k < sourceChildCount; k++)
                    {
                        Transform sourceSubChild = source.GetChild(k);
                        SyncTransformsRecursive(sourceSubChild, target, false);
                    }
                }
            }
        }
    }
}
