/*
 * Carries the grid cell the pointer entered or left, and whether it is now hovered.
 */
using UnityEngine;

public class ZS_UIEvent_SkillTree_SkillHoverState : ZS_UIEvent
{
    public ZS_SkillTreeGridElement element;
    public bool isHovered;

    public ZS_UIEvent_SkillTree_SkillHoverState(ZS_SkillTreeGridElement element, bool isHovered)
    {
        this.element = element;
        this.isHovered = isHovered;
    }
}
