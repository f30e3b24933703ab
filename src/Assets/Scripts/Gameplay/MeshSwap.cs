/*
 * On entering an animator state, toggles the animator's two skinned meshes: true shows the first
 * and hides the second, and false does the reverse. Any other mesh count is ignored.
 */
using UnityEngine;

public class MeshSwap : StateMachineBehaviour {

    public bool EntryTransition = false;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var meshRenderers = animator.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (meshRenderers.Length != 2)
            return;

        meshRenderers[0].gameObject.SetActive(EntryTransition);
        meshRenderers[1].gameObject.SetActive(!EntryTransition);
    }
}
