// Stand-in for Final IK's LimbIK and its solver (RootMotion.FinalIK, absent here): holds the IK targets and weights; solving moves no bones.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class IKSolver
    {
        public float IKPositionWeight = 1f;
        public Vector3 IKPosition;

        /// <summary>
        /// Empty here, so no bones move; in Final IK this call runs the solver.
        /// </summary>
        public void Update()
        {
        }
    }

    public class IKSolverTrigonometric : IKSolver
    {
        public float IKRotationWeight = 1f;
        public Quaternion IKRotation = Quaternion.identity;
        public Vector3 bendGoalPosition;
        public float bendGoalWeight;

        public void SetBendGoalPosition(Vector3 goalPosition, float weight)
        {
            bendGoalPosition = goalPosition;
            bendGoalWeight = weight;
        }
    }

    public class IKSolverLimb : IKSolverTrigonometric
    {
    }

    public class LimbIK : MonoBehaviour
    {
        public IKSolverLimb solver = new IKSolverLimb();

        public IKSolver GetIKSolver()
        {
            return solver;
        }

        public void Disable()
        {
            enabled = false;
        }
    }
}
