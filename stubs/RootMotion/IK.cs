// Stand-in for FinalIK's IK components (RootMotion.FinalIK: IK, LookAtIK, AimIK, FullBodyBipedIK). A plain stand-in:
// the components hold their solvers and the values the scripts set; no IK is solved, so the bones stay as animated.
using UnityEngine;

namespace RootMotion.FinalIK {
    public abstract class IK : MonoBehaviour {
        public abstract IKSolver GetIKSolver();
    }

    public class LookAtIK : IK {
        public IKSolverLookAt solver = new IKSolverLookAt();
        public override IKSolver GetIKSolver() { return solver; }
    }

    public class AimIK : IK {
        public IKSolverAim solver = new IKSolverAim();
        public override IKSolver GetIKSolver() { return solver; }
    }

    public class FullBodyBipedIK : IK {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
        public override IKSolver GetIKSolver() { return solver; }
    }
}
