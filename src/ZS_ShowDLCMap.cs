/*
 * Shows a preview tile for a DLC level that the player does not own and links it to its store
 * page. Hovering makes the tile grow toward activeSize and fades the level-name transition out,
 * and leaving the tile reverses both. Update changes the uniform scale at a fixed rate toward the
 * target and snaps to it once within a single step. With sizeChangeSpeed 1 and a 0.02 s frame,
 * each step is 0.02, so growing from 1 to 1.5 takes 25 frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ShowDLCMap : ZS_MonoBehaviour
{
    [SerializeField]
    private Transform parent;
    [SerializeField]
    private Image targetImage;
    [SerializeField]
    private ZS_LevelInformation level;
    [SerializeField]
    private ZS_OnPointerEnter pointerEnter;
    [SerializeField]
    private ZS_OnPointerExit pointerExit;
    [SerializeField]
    private ZS_OnPointerClick pointerClick;
    [SerializeField]
    private float activeSize = 1.5f;
    [SerializeField]
    private float sizeChangeSpeed = 1f;

    /// <summary>
    /// Scale that Update moves toward, set to activeSize on pointer enter and to 1 on exit and on
    /// enable.
    /// </summary>
    private float targetSize;

    [SerializeField]
    private Text levelName;
    [SerializeField]
    private CanvasGroupTransition levelTransition;

    protected void Start()
    {
        targetImage.sprite = level.previewImage;
        levelName.text = (string)level.levelDisplayName;
        pointerEnter.Callback.AddListener(OnPointerEnter);
        pointerExit.Callback.AddListener(OnPointerExit);
        pointerClick.Callback.AddListener(OnPointerClick);
    }

    protected void OnEnable()
    {
        // A non-DLC level only logs an exception here; the tile setup still continues.
        if(level.IsDLC == false)
        {
            DebugWrapper.LogException("This is not a dlc");
        }
        // Owned levels hide the whole tile.
        parent.gameObject.SetActive(level.IsOwned == false);
        // The target and the actual scale are both reset to 1, so no leftover hover animation
        // plays after re-enabling.
        SetSize(targetSize = 1f);
        levelTransition.EnableInstantly(true);
    }

    protected void Update()
    {
        float currentSize = parent.localScale.x;
        // The exact comparison works because the snap below sets the scale to exactly targetSize.
        if(currentSize == targetSize)
        {
            return;
        }
        float speed = sizeChangeSpeed*Time.deltaTime;
        float remaining = targetSize - currentSize;

        // When the gap is smaller than one step, the scale snaps to the target so that it does not
        // overshoot.
        if(Mathf.Abs(remaining) < speed)
        {
            SetSize(targetSize);
        }
        else
        {
            SetSize(currentSize + speed*Mathf.Sign(remaining));
        }
    }

    private void SetSize(float size)
    {
        parent.localScale = new Vector3(size, size, size);
    }

    private void OnPointerEnter()
    {
        targetSize = activeSize;
        levelTransition.Enable(false);
    }

    private void OnPointerExit()
    {
        targetSize = 1f;
        levelTransition.Enable(true);
    }

    private void OnPointerClick()
    {
        // Opens the store page for this level's DLC information.
        PlatformIntegrationBase.DLC.OpenToPackagePage(level.DlcInfo, true);
    }
}
