// Stand-in for UnityEngine's Animator, AvatarIKGoal and HumanBodyBones: stores parameters and records the state, IK and bone requests.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public enum HumanBodyBones { Hips = 0, Chest = 8, Head = 10 }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly Dictionary<AvatarIKGoal, Vector3> m_IKPositions = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, Quaternion> m_IKRotations = new Dictionary<AvatarIKGoal, Quaternion>();
        readonly Dictionary<AvatarIKGoal, float> m_IKPositionWeights = new Dictionary<AvatarIKGoal, float>();
        readonly Dictionary<AvatarIKGoal, float> m_IKRotationWeights = new Dictionary<AvatarIKGoal, float>();
        readonly Dictionary<HumanBodyBones, Quaternion> m_BoneRotations = new Dictionary<HumanBodyBones, Quaternion>();
        readonly Dictionary<int, int> m_LayerStates = new Dictionary<int, int>();

        public float speed = 1f;
        public Vector3 bodyPosition;

        /// <summary>
        /// Any name is accepted and stored, and an unset one reads as 0 with no message; Unity's
        /// Animator knows only its controller's parameters and warns about any other name.
        /// </summary>
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        // Records the state each layer was last sent to.
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            m_LayerStates[layer] = stateHashName;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { m_IKPositions[goal] = goalPosition; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { m_IKRotations[goal] = goalRotation; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { m_IKPositionWeights[goal] = value; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { m_IKRotationWeights[goal] = value; }
        public void SetBoneLocalRotation(HumanBodyBones humanBoneId, Quaternion rotation) { m_BoneRotations[humanBoneId] = rotation; }
    }
}
