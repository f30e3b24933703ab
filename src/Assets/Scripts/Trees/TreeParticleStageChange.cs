/*
 * Emits a burst of particles for a growth stage at that stage's configured offset, on clients
 * only. Stages beyond the array use DefaultEmissionCount. In the editor, each stage's offset is
 * shown as a wire cube.
 */
using UnityEngine;

public class TreeParticleStageChange : MonoBehaviour {
    [System.Serializable]
    public struct StateChange {
        public int EmissionCount;
        public Vector3 Position;
    }

    public int DefaultEmissionCount = 20;

    public StateChange[] StageEmissionCount;

    private ParticleSystem _particleSystem;

    private void Awake() {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    public void Emit(int stage) {
        if (uLink.Network.isServer) return;
        if (stage >= StageEmissionCount.Length) {
            // Out-of-range stages do not move the emitter, so they emit wherever the last valid
            // stage left it.
            _particleSystem.Emit(DefaultEmissionCount);
            return;
        }
        // The ParticleSystem comes from this object, so this moves this component's own transform.
        _particleSystem.transform.localPosition = StageEmissionCount[stage].Position;
        _particleSystem.Emit(StageEmissionCount[stage].EmissionCount);
    }

    private void OnDrawGizmosSelected() {
        for (int i = 0; i < StageEmissionCount.Length; i++) {
            var stage = StageEmissionCount[i];

            // Shades run from black toward white without reaching it; for example, 4 stages give
            // 0, 0.25, 0.5 and 0.75.
            float grayValue = (float) i / StageEmissionCount.Length;
            Gizmos.color = new Color(grayValue, grayValue, grayValue, 1f);
            Gizmos.DrawWireCube(transform.position + stage.Position, new Vector3(1f, 1f, 1f));
        }
    }
}
