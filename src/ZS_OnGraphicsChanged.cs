/// <summary>
/// Base component that registers itself for graphics-option change callbacks while enabled;
/// subclasses override OnGraphicsOptionsChanged, which does nothing here.
/// </summary>
public class ZS_OnGraphicsChanged : ZS_MonoBehaviour, ZS_IOnGraphicsOptionsChanged
{
    protected virtual void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnGraphicsOptionsChanged>(this);
    }

    protected virtual void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnGraphicsOptionsChanged>(this);
    }

    public virtual void OnGraphicsOptionsChanged(GraphicsSettings before, GraphicsSettings after)
    {
    }
}
