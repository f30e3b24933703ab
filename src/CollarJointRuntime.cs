/*
 * Every frame after animation, turns the left and right collar bones toward their target
 * transforms, using CollarUpVec's left axis as the up hint and then turning each bone 90 degrees
 * about its own up axis; only CollarL's active state gates the update.
 */
using UnityEngine;

public class CollarJointRuntime : MonoBehaviour
{
    public Transform CollarL;
    public Transform CollarR;

    public Transform CollarLTarget;
    public Transform CollarRTarget;

    public Transform CollarUpVec;

    void LateUpdate()
    {
        if (CollarL != null && CollarR != null && CollarL.gameObject.activeInHierarchy)
        {
            {
                var target = CollarL.transform.rotation;
                target.SetLookRotation(CollarLTarget.transform.position - CollarL.transform.position, CollarUpVec.rotation * Vector3.left);
                // A +90 degree turn about up maps forward onto the old right axis and right onto
                // back, so after this line the bone's local left axis points at the target.
                target = Quaternion.AngleAxis(90, target * Vector3.up) * target;
                CollarL.transform.rotation = target;
            }

            {
                var target = CollarR.transform.rotation;
                target.SetLookRotation(CollarRTarget.transform.position - CollarR.transform.position, CollarUpVec.rotation * Vector3.left);
                target = Quaternion.AngleAxis(90, target * Vector3.up) * target;
                CollarR.transform.rotation = target;
            }


        }
    }
}
