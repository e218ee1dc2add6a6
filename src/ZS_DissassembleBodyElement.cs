/*
 * Holds an inactive template for a loose part. When asked, it may clone the template at this
 * object's position and rotation as a separate active object and return the clone's collider.
 */
using UnityEngine;

public class ZS_DissassembleBodyElement : ZS_MonoBehaviour
{

    /// <summary>
    /// Probability that Dissassemble spawns the part; at 0 no part is ever spawned.
    /// </summary>
    [Range(0,1), SerializeField]
    private float destroyChance = 0.5f;

    [SerializeField]
    private GameObject loosePart;

    #region MonoBehaviour

    protected void Awake()
    {
        if (loosePart != null)
        {
            // The template stays hidden, so only clones appear in the scene.
            loosePart.SetActive(false);
        }
    }

    #endregion //MonoBehaviour

    public Collider Dissassemble()
    {
        if ((loosePart != null) && Random.Range(0.0f, 1.0f) < destroyChance)
        {
            GameObject newPart = Instantiate(loosePart);
            newPart.transform.position = transform.position;
            newPart.transform.rotation = transform.rotation;
            newPart.SetActive(true);

            return newPart.GetComponent<Collider>();
        }
        return null;
    }

}
