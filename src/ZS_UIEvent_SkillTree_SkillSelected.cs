/*
 * Carries the clicked grid cell, which becomes the selection.
 */
using UnityEngine;

public class ZS_UIEvent_SkillTree_SkillSelected : ZS_UIEvent
{
    public ZS_SkillTreeGridElement element;

    public ZS_UIEvent_SkillTree_SkillSelected(ZS_SkillTreeGridElement element)
    {
        this.element = element;
    }
}
