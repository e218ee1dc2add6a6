/*
 * Draws one skill cell of the tree with one of three stacked images and raises skill-tree events
 * for pointer enter, exit and click. Every cell also listens to those events, so each cell,
 * including the sender, updates its hover and selected flags from the broadcast and redraws
 * through UpdateImageStatus. UpdateImageStatus reads Skill, which SetSkill assigns along with the
 * three sprites.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_SkillTreeGridElement : ZS_UIElement, IOnExternalUpdate
{
    /// <summary>
    /// ChangeAlpha and ChangeSaturation both start from this white, so each call replaces the whole
    /// colour the other one set.
    /// </summary>
    private static Color sBaseColour = Color.white;

    [SerializeField]
    private Image image1;

    [SerializeField]
    private Image image2;

    [SerializeField]
    private Image image3;

    [SerializeField]
    [Range(0f, 10f)]
    private float transitionSpeed = 1f;

    [SerializeField]
    private ExternalUpdate externalUpdate;

    [SerializeField]
    private ZS_OnPointerEnter onPointerEnter;

    [SerializeField]
    private ZS_OnPointerExit onPointerExit;

    [SerializeField]
    private ZS_OnPointerClick onPointerClick;

    [SerializeField]
    private RectTransform levelParent;

    [SerializeField]
    private Text levelText;

    private bool isHovered;
    private bool isSelected;

    public ZS_SkillBase Skill
    {
        get;
        private set;
    }

    protected override void OnInitialse()
    {
        base.OnInitialse();

        onPointerEnter.Callback.AddListener(OnPointerEnter);
        onPointerExit.Callback.AddListener(OnPointerExit);
        onPointerClick.Callback.AddListener(OnPointerClick);

        this.ListenForEvent<ZS_UIEvent_SkillTree_SkillHoverState>(OnEvent);
        this.ListenForEvent<ZS_UIEvent_SkillTree_SkillSelected>(OnEvent);
        this.ListenForEvent<ZS_UIEvent_SKillTree_Refresh>(OnEvent);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    private void OnEvent(ZS_UIEvent_SkillTree_SkillHoverState e)
    {
        // Every cell gets this event: only the named cell becomes hovered and all others clear
        // their hover flag.
        isHovered = (e.element == this) && e.isHovered;

        UpdateImageStatus();
    }

    private void OnEvent(ZS_UIEvent_SkillTree_SkillSelected e)
    {
        // Selection is exclusive: the clicked cell is selected and every other cell deselects.
        isSelected = (e.element == this);

        UpdateImageStatus();
    }

    private void OnEvent(ZS_UIEvent_SKillTree_Refresh a)
    {
        UpdateImageStatus();
    }

    private void RegisterUpdate(bool shouldRegister)
    {
        externalUpdate.SetCallback(this, shouldRegister);
    }

    void IOnExternalUpdate.OnExternalUpdate()
    {
    }

    private enum SpriteType
    {
        Unlocked,
        Locked,
        Down
    }

    /// <summary>
    /// The three images are stacked; all are made transparent first and then only the chosen one is
    /// made opaque.
    /// </summary>
    private void SetImage(SpriteType sprite)
    {
        ChangeAlpha(image1, 0f);
        ChangeAlpha(image2, 0f);
        ChangeAlpha(image3, 0f);

        switch (sprite)
        {
            case SpriteType.Unlocked:
                ChangeAlpha(image1, 1f);
                break;

            case SpriteType.Locked:
                ChangeAlpha(image2, 1f);
                break;

            case SpriteType.Down:
                ChangeAlpha(image3, 1f);
                break;

            default:
                throw new ArgumentException();
        }
    }

    private Image GetImage(SpriteType sprite)
    {
        switch (sprite)
        {
            case SpriteType.Unlocked:
                return image1;

            case SpriteType.Locked:
                return image2;

            case SpriteType.Down:
                return image3;

            default:
                throw new ArgumentException();
        }
    }

    public void SetSkill(ZS_SkillBase skill)
    {
        Skill = skill;

        GetImage(SpriteType.Unlocked).sprite = skill.SpriteUnlocked;
        GetImage(SpriteType.Locked).sprite = skill.SpriteLocked;
        GetImage(SpriteType.Down).sprite = skill.SpriteDown;

        UpdateImageStatus();
    }

    private void UpdateImageStatus()
    {
        ZS_SkillContainer container = ZS_SkillManager.GetPlayerSkillContainer();

        // Update graphic
        ZS_SkillTreeGridElement.SpriteType spriteType = ZS_SkillTreeGridElement.SpriteType.Locked;
        // An unlocked skill shows the Unlocked image; a locked skill whose dependencies are met
        // shows Down; any other skill shows Locked.
        ZS_SkillBase skill = Skill;
        if (skill.IsUnlocked(container))
        {
            spriteType = ZS_SkillTreeGridElement.SpriteType.Unlocked;
        }
        else if (skill.AreDependenciesMet(container))
        {
            spriteType = ZS_SkillTreeGridElement.SpriteType.Down;
        }

        // Hovered and selected together give 1 - 0.25 - 0.25 = 0.5, so the visible image becomes
        // grey (0.5, 0.5, 0.5).
        float saturation = 1f;
        if (isHovered)
        {
            saturation -= 0.25f;
        }
        if (isSelected)
        {
            saturation -= 0.25f;
        }

        SetImage(spriteType);
        // This replaces the opaque white that SetImage gave the chosen image with the scaled
        // colour; its alpha stays 1.
        ChangeSaturation(GetImage(spriteType), saturation);

        // Update text
        int maxLevel = skill.MaxLevel;
        // The level label appears only for unlocked skills with more than one level, for example
        // "2/3".
        bool showLevel = (spriteType == SpriteType.Unlocked && maxLevel > 1);
        levelParent.gameObject.SetActive(showLevel);
        if (showLevel)
        {
            levelText.text = string.Format("{0}/{1}", container.GetLevel(skill), maxLevel);
        }
    }

    private static void ChangeAlpha (Image image, float alpha)
    {
        Color col = sBaseColour;
        col.a = alpha;
        image.color = col;
    }

    private static void ChangeSaturation (Image image, float saturation)
    {
        Color col = sBaseColour;
        col.r *= saturation;
        col.g *= saturation;
        col.b *= saturation;
        image.color = col;
    }

    /// <summary>
    /// The pointer handlers only raise events; this cell's own state changes arrive back through
    /// OnEvent.
    /// </summary>
    private void OnPointerEnter ()
    {
        ZS_UIEvent_SkillTree_SkillHoverState e = new ZS_UIEvent_SkillTree_SkillHoverState(this, true);
        CallEvent(e);
    }

    private void OnPointerExit()
    {
        ZS_UIEvent_SkillTree_SkillHoverState e = new ZS_UIEvent_SkillTree_SkillHoverState(this, false);
        CallEvent(e);
    }

    private void OnPointerClick ()
    {
        ZS_UIEvent_SkillTree_SkillSelected e = new ZS_UIEvent_SkillTree_SkillSelected(this);
        CallEvent(e);
    }
}
