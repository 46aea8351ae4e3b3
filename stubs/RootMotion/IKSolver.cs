// Stand-in for FinalIK's solvers and their parts (IKSolver, IKSolverLookAt, IKSolverAim, IKSolverFullBodyBiped,
// IKEffector, FBIKChain, IKConstraintBend). A plain stand-in: they hold values, nothing is solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK {
    [Serializable]
    public abstract class IKSolver {
        public float IKPositionWeight = 1f;

        [Serializable]
        public class Point {
            public Transform transform;
        }

        [Serializable]
        public class Node : Point {
            // Where the solver puts the node: nothing is solved, so where its bone is.
            public Vector3 solverPosition { get { return transform != null ? transform.position : Vector3.zero; } }
        }
    }

    [Serializable]
    public class IKSolverLookAt : IKSolver {
        public Transform target;
        public LookAtBone head = new LookAtBone();

        [Serializable]
        public class LookAtBone : Point { }
    }

    [Serializable]
    public class IKSolverAim : IKSolver {
        public Transform target;
    }

    [Serializable]
    public class IKSolverFullBodyBiped : IKSolver {
        public IKEffector leftHandEffector = new IKEffector();
        // Upper arm, forearm, hand: a test sets their transforms.
        public FBIKChain leftArmChain = new FBIKChain(3);
    }

    [Serializable]
    public class IKEffector {
        public Vector3 position;
        public float positionWeight;
    }

    [Serializable]
    public class FBIKChain {
        public IKSolver.Node[] nodes = new IKSolver.Node[0];
        public IKConstraintBend bendConstraint = new IKConstraintBend();

        public FBIKChain() { }
        internal FBIKChain(int nodeCount) {
            nodes = new IKSolver.Node[nodeCount];
            for (int i = 0; i < nodeCount; i++) nodes[i] = new IKSolver.Node();
        }
    }

    [Serializable]
    public class IKConstraintBend {
        public Transform bendGoal;
        public float weight;
    }
}
