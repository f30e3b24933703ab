/*
 * Swaps every listed renderer to a dead, frozen or burnt material. Each call is a no-op when its
 * material is unassigned. Assigning Renderer.material gives each renderer its own material
 * instance.
 */
using UnityEngine;

public class PlantEntityAesthetic : HurtMonoBehavior {
    public Material DeadMat;
    public Material FrozenMat;
    public Material BurntMat;
    public Renderer[] Renderers;

    void Start() {
    }

    public void Die() {
        if (!DeadMat) return;
        for (int i = 0; i < Renderers.Length; i++) {
            Renderers[i].material = DeadMat;
        }
    }

    public void Freeze() {
        if (!FrozenMat) return;
        for (int i = 0; i < Renderers.Length; i++) {
            Renderers[i].material = FrozenMat;
        }
    }

    public void Ignite() {
        if (!BurntMat) return;
        for (int i = 0; i < Renderers.Length; i++) {
            Renderers[i].material = BurntMat;
        }
    }
}
