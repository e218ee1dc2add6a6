/*
 * Shows the current level's preview image, name and description, refreshing all three whenever a
 * level-changed event arrives. Until the first such event, the fields keep their scene contents.
 */
using UnityEngine.UI;

public class ZS_HostRoom_MapContent : ZS_UIElement
{
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image mapPreview = null;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text mapName = null;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text mapDescription = null;


    protected override void OnInitialse()
    {
        base.OnInitialse();
        this.ListenForEvent<ZS_HostRoomEvent_OnLevelChanged>(OnEvent_OnLevelChanged);
    }

    private void OnEvent_OnLevelChanged(ZS_HostRoomEvent_OnLevelChanged levelChanged)
    {
        mapPreview.sprite = levelChanged.level.previewImage;
        mapName.text = levelChanged.level.levelDisplayName;
        mapDescription.text = levelChanged.level.levelDescription;
    }
}
