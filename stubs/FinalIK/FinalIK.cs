// Stand-in for RootMotion FinalIK: the full-body IK settings the game assigns (holders, no solving) and a hand Poser.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKEffector
    {
        public Transform target;
        public float positionWeight, rotationWeight;
    }

    [Serializable]
    public class IKConstraintBend
    {
        public Transform bendGoal;
        public float weight;
    }

    [Serializable]
    public class FBIKChain
    {
        public IKConstraintBend bendConstraint = new IKConstraintBend();
    }

    [Serializable]
    public class IKSolverFullBodyBiped
    {
        public IKEffector leftHandEffector = new IKEffector(), rightHandEffector = new IKEffector();
        public IKEffector leftFootEffector = new IKEffector(), rightFootEffector = new IKEffector();
        public IKEffector leftThighEffector = new IKEffector(), rightThighEffector = new IKEffector();
        public FBIKChain leftArmChain = new FBIKChain(), rightArmChain = new FBIKChain();
        public FBIKChain leftLegChain = new FBIKChain(), rightLegChain = new FBIKChain();
    }

    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }

    /// <summary>Copies the local rotations of poseRoot's hierarchy onto this one, matched by order after AutoMapping.</summary>
    public class Poser : MonoBehaviour
    {
        public Transform poseRoot;
        public float weight = 1f, localRotationWeight = 1f;
        readonly List<KeyValuePair<Transform, Transform>> m_Map = new List<KeyValuePair<Transform, Transform>>();

        public void AutoMapping()
        {
            m_Map.Clear();
            if (poseRoot == null) return;
            var mine = gameObject.GetComponentsInChildren<Transform>();
            var theirs = poseRoot.gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < mine.Length && i < theirs.Length; i++) m_Map.Add(new KeyValuePair<Transform, Transform>(mine[i], theirs[i]));
        }

        void LateUpdate()
        {
            // Only local rotations are blended here, whereas FinalIK's Poser also blends local
            // positions by localPositionWeight.
            float w = Mathf.Clamp01(weight * localRotationWeight);
            if (w <= 0f) return;
            foreach (var pair in m_Map)
                if (pair.Key != null && pair.Value != null)
                    pair.Key.localRotation = Quaternion.Lerp(pair.Key.localRotation, pair.Value.localRotation, w);
        }
    }
}
