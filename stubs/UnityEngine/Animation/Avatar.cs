// Stand-in for the engine's UnityEngine.Avatar, AvatarBuilder, HumanDescription and HumanBodyBones: a humanoid avatar maps each body bone to a transform name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the bone-name mapping built by AvatarBuilder is kept; no skeleton or muscle setup is
    /// checked.
    /// </summary>
    public enum HumanBodyBones
    {
        Hips = 0,
        LeftUpperLeg = 1,
        RightUpperLeg = 2,
        LeftLowerLeg = 3,
        RightLowerLeg = 4,
        LeftFoot = 5,
        RightFoot = 6,
        Spine = 7,
        Chest = 8,
        Neck = 9,
        Head = 10,
        LeftShoulder = 11,
        RightShoulder = 12,
        LeftUpperArm = 13,
        RightUpperArm = 14,
        LeftLowerArm = 15,
        RightLowerArm = 16,
        LeftHand = 17,
        RightHand = 18,
        LeftToes = 19,
        RightToes = 20,
        LeftEye = 21,
        RightEye = 22,
        Jaw = 23,
        LeftThumbProximal = 24,
        LeftThumbIntermediate = 25,
        LeftThumbDistal = 26,
        LeftIndexProximal = 27,
        LeftIndexIntermediate = 28,
        LeftIndexDistal = 29,
        LeftMiddleProximal = 30,
        LeftMiddleIntermediate = 31,
        LeftMiddleDistal = 32,
        LeftRingProximal = 33,
        LeftRingIntermediate = 34,
        LeftRingDistal = 35,
        LeftLittleProximal = 36,
        LeftLittleIntermediate = 37,
        LeftLittleDistal = 38,
        RightThumbProximal = 39,
        RightThumbIntermediate = 40,
        RightThumbDistal = 41,
        RightIndexProximal = 42,
        RightIndexIntermediate = 43,
        RightIndexDistal = 44,
        RightMiddleProximal = 45,
        RightMiddleIntermediate = 46,
        RightMiddleDistal = 47,
        RightRingProximal = 48,
        RightRingIntermediate = 49,
        RightRingDistal = 50,
        RightLittleProximal = 51,
        RightLittleIntermediate = 52,
        RightLittleDistal = 53,
        UpperChest = 54,
        LastBone = 55
    }

    public struct HumanBone
    {
        public string boneName;
        public string humanName;
    }

    public struct HumanDescription
    {
        public HumanBone[] human;
    }

    public class Avatar : Object
    {
        readonly Dictionary<HumanBodyBones, string> m_Bones = new Dictionary<HumanBodyBones, string>();

        internal Avatar() { }

        /// <summary>
        /// Always true here, whereas Unity reports false for an avatar built from an unusable
        /// description.
        /// </summary>
        public bool isValid { get { return true; } }
        public bool isHuman { get; private set; }

        internal string BoneName(HumanBodyBones bone) { return m_Bones.TryGetValue(bone, out string n) ? n : null; }

        internal static Avatar Build(HumanDescription description)
        {
            var avatar = new Avatar { isHuman = true };
            foreach (HumanBone b in description.human ?? new HumanBone[0])
                if (Enum.TryParse((b.humanName ?? "").Replace(" ", ""), out HumanBodyBones bone)) avatar.m_Bones[bone] = b.boneName;
            return avatar;
        }
    }

    public static class AvatarBuilder
    {
        /// <summary>A humanoid avatar from the description's bones (human names such as "Hips" or "Left Thumb Proximal").</summary>
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription humanDescription) { return Avatar.Build(humanDescription); }

        /// <summary>
        /// Both arguments are ignored, and the result is a non-human avatar with no bones.
        /// </summary>
        public static Avatar BuildGenericAvatar(GameObject go, string rootMotionTransformName) { return new Avatar(); }
    }
}
