/*
 * Component that only carries an AttachmentData value, with no behaviour of its own.
 */
using UnityEngine;

public class IntactGameObjectStructureLink : HurtMonoBehavior {
    public AttachmentData AttachmentData;
}
