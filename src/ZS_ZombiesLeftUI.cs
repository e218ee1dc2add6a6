/*
 * Shows how many zombies are left. The callback only stores the new count, and Update writes it to
 * the text on the next frame. Several changes within one frame therefore cause a single text
 * update.
 */
using UnityEngine;
using UnityEngine.UI;


public class ZS_ZombiesLeftUI : ZS_MonoBehaviour, ZS_IOnZombieCountChanged
{
    [SerializeField]
    private ZS_TextObjectUI     nameElement                         = default;
    
    /// <summary>
    /// Both fields start equal, so nothing is written until a count different from int.MaxValue
    /// arrives.
    /// </summary>
    private int                 currentCount                        = int.MaxValue;
    private int                 nextCount                           = int.MaxValue;

    protected void              Awake()
    {
        nameElement.Start(this);
    }

    protected void              OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnZombieCountChanged>(this);
    }

    protected void              OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnZombieCountChanged>(this);
    }

    protected void              Update()
    {
        if (currentCount != nextCount)
        {
            currentCount        = nextCount;

            nameElement.UpdateText(currentCount);
        }
    }

    #region Callbacks

    void                        ZS_IOnZombieCountChanged.OnZombieCountChanged(int newCount)
    {
        // Only the stored value changes here; Update does the text update.
        nextCount               = newCount;
    }

    #endregion
}
