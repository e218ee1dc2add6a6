/*
 * Holds one character body's inspector-set data: its class ID, preview sprite, name, hit sounds,
 * and the bones used for aiming, head direction, gun and flashlight mounting, plus a
 * name-to-transform lookup. Other code reads these through properties, and most bone properties
 * can also be reassigned at runtime. Editor hooks make sure the gun parent carries a script when
 * optimisation is flagged, can create the gun parent on the right hand, and draw the flashlight
 * mount.
 */
using UnityEngine;

public class ZS_PlayerBodyInfo : ZS_MonoBehaviour
{
    [SerializeField]
    private int classID;

    [SerializeField]
    private Sprite preview;

    [SerializeField]
    private Transform aimBone1;
    [SerializeField]
    private Transform aimBone2;
    [SerializeField]
    private Transform aimBone3;

    [SerializeField]
    private Transform headForwardBone;

    [SerializeField]
    private Transform headForwardParentBone;

    [SerializeField]
    private Transform gunParent;

    [SerializeField]
    private Transform flashlightParent;

    [SerializeField]
    private Transform centre;

    [SerializeField]
    private string characterName;

    [SerializeField]
    private AudioCollection hitSounds;

    [SerializeField]
    private bool shouldOptimise;

    [SerializeField]
    private SerializableDictionary_string_transform collection;

    public int ClassID { get { return classID; } }

    public Sprite Preview { get { return preview; } }

    public Transform AimBone1 { get { return aimBone1;} set { aimBone1 = value; } }
    public Transform AimBone2 { get { return aimBone2;} set { aimBone2 = value; } }
    public Transform AimBone3 { get { return aimBone3;} set { aimBone3 = value; } }
    public Transform HeadForwardBone { get { return headForwardBone;} set { headForwardBone = value; } }
    public Transform HeadForwardParentBone { get { return headForwardParentBone;} set { headForwardParentBone = value; } }

    /// <summary>
    /// Bone that should be parent of the gun game object
    /// </summary>
    public Transform GunParent { get { return gunParent; } set { gunParent = value; } }

    public Transform FlashlightParent { get { return flashlightParent; } set { flashlightParent = value; } }

    /// <summary>
    /// AKA just the scale
    /// </summary>
    public float Scale { get { return transform.localScale.x; } }

    public Transform Centre { get { return centre; } set { centre = value; } }
    public string CharacterName { get { return characterName; } }
    public AudioCollection HitSounds { get { return hitSounds; } }

    public bool ShouldOptimise { get { return shouldOptimise; } }

    /// <summary>
    /// Returns whatever TryGetValue writes to t without checking the result, so callers must handle
    /// a missing transform.
    /// </summary>
    public Transform GetFromCollection(string transformName)
    {
        Transform t;
        collection.TryGetValue(transformName, out t);
        return t;
    }

    protected override void OnValidate()
    {
        if (shouldOptimise)
        {
            // GetComponents<MonoBehaviour> counts only script components, so a bone with nothing
            // but a Transform returns zero. GunParent must be assigned whenever shouldOptimise is
            // set.
            if (GunParent.GetComponents<MonoBehaviour>().Length == 0)
            {
                // needs a behaviour on it so that the optimisation destroy script doesn't kill it!
                GunParent.gameObject.AddComponent<ZS_EmptyScript>();

                Debug.LogWarning("GunParent has no empty script on it, adding one, " + UnityUtilities.GetFullName(this), this);
            }
        }
    }

    protected void OnDrawGizmosSelected()
    {
        if (FlashlightParent != null)
        {
            // Marks the flashlight mount with a 0.1-radius sphere and a one-unit ray along its
            // forward direction.
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(FlashlightParent.position, 0.1f);
            Gizmos.DrawRay(FlashlightParent.position, FlashlightParent.forward);
        }
    }

    /// <summary>
    /// Inspector menu action that does nothing if a gun parent is already set, if there is no
    /// Animator, or if the rig has no right-hand bone. SetParent keeps the new object at its world
    /// position, which is the origin where it was created.
    /// </summary>
    [ContextMenu("Create gun parent")]
    private void CreateGunParent()
    {
        if (GunParent == null)
        {
            Animator anim = GetComponent<Animator>();
            if (anim != null)
            {
                Transform rightHand = anim.GetBoneTransform(HumanBodyBones.RightHand);
                if (rightHand != null)
                {
                    GameObject gunParentG = new GameObject("GunParent");
                    gunParentG.transform.SetParent(rightHand);
                    GunParent = gunParentG.transform;
                }
            }
        }
    }
}
