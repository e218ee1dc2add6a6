// Stand-in for the editor's ragdoll wizard (UnityEditor.RagdollBuilder), as a component: it gives the assigned bones colliders and rigidbodies and takes them off again; no joints are made.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    public class RagdollBuilder : MonoBehaviour
    {
        public Transform pelvis;
        public Transform leftHips;
        public Transform leftKnee;
        public Transform leftFoot;
        public Transform rightHips;
        public Transform rightKnee;
        public Transform rightFoot;
        public Transform leftArm;
        public Transform leftElbow;
        public Transform rightArm;
        public Transform rightElbow;
        public Transform middleSpine;
        public Transform head;
        public float totalMass = 20f;

        // A body part: the bone, the bone its shape reaches to, and its share of the mass.
        class Bone
        {
            public Transform anchor;
            public Transform end;
            public float weight;
            public bool box;
        }

        readonly List<Bone> m_Bones = new List<Bone>();

        void Add(Transform anchor, Transform end, float weight, bool box = false)
        {
            if (anchor != null) m_Bones.Add(new Bone { anchor = anchor, end = end, weight = weight, box = box });
        }

        // Lists the assigned bones with the part each one reaches to.
        protected void PrepareBones()
        {
            m_Bones.Clear();
            Add(pelvis, middleSpine, 2.5f, true);
            Add(leftHips, leftKnee, 1.5f);
            Add(leftKnee, leftFoot, 1.5f);
            Add(rightHips, rightKnee, 1.5f);
            Add(rightKnee, rightFoot, 1.5f);
            Add(middleSpine, head, 2.5f, true);
            Add(leftArm, leftElbow, 1f);
            Add(leftElbow, null, 1f);
            Add(rightArm, rightElbow, 1f);
            Add(rightElbow, null, 1f);
            Add(head, null, 1f);
        }

        protected void OnWizardCreate()
        {
            Cleanup();
            float weights = 0f;
            foreach (Bone bone in m_Bones) weights += bone.weight;
            foreach (Bone bone in m_Bones)
            {
                AddShape(bone);
                bone.anchor.gameObject.AddComponent<Rigidbody>().mass = totalMass * bone.weight / weights;
            }
        }

        static void AddShape(Bone bone)
        {
            Transform t = bone.anchor;
            if (bone.end == null)
            {
                // End parts (forearms, head) get a ball around the bone.
                SphereCollider sphere = t.gameObject.AddComponent<SphereCollider>();
                sphere.radius = 0.1f;
                return;
            }
            Vector3 local = t.InverseTransformPoint(bone.end.position);
            if (bone.box)
            {
                BoxCollider box = t.gameObject.AddComponent<BoxCollider>();
                float length = local.magnitude;
                box.center = local * 0.5f;
                box.size = new Vector3(Math.Max(Math.Abs(local.x), length * 0.6f), Math.Max(Math.Abs(local.y), length * 0.6f), Math.Max(Math.Abs(local.z), length * 0.6f));
                return;
            }
            CapsuleCollider capsule = t.gameObject.AddComponent<CapsuleCollider>();
            float ax = Math.Abs(local.x), ay = Math.Abs(local.y), az = Math.Abs(local.z);
            capsule.direction = ax >= ay && ax >= az ? 0 : ay >= az ? 1 : 2;
            capsule.height = local.magnitude;
            capsule.radius = local.magnitude * 0.2f;
            capsule.center = local * 0.5f;
        }

        // Takes the colliders and rigidbodies off every listed bone.
        protected void Cleanup()
        {
            foreach (Bone bone in m_Bones)
            {
                foreach (Collider c in bone.anchor.GetComponents<Collider>()) DestroyImmediate(c);
                foreach (Rigidbody r in bone.anchor.GetComponents<Rigidbody>()) DestroyImmediate(r);
            }
        }
    }
}
