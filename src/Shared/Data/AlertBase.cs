using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// An alert shown to the player: a title, a body and buttons. The affirmative button (Ok or Yes)
/// accepts it, Cancel or No cancels it, and Reset only runs its callback and keeps it shown.
/// </summary>
public abstract class AlertBase
{
    public enum ButtonsToShow
    {
        Ok,
        OkCancel,
        Cancel_Ok,
        YesNo,
        OK_Cancel_Reset,
    }

    protected AlertBase(string title, string body, ButtonsToShow buttons)
    {
        Title = title;
        Body = body;
        Buttons = buttons;
    }

    public string Title { get; }
    public string Body { get; set; }
    public ButtonsToShow Buttons { get; }

    public abstract void Accept();
    public abstract void Cancel();

    public virtual void Reset()
    {
    }

    /// <summary>
    /// Runs every frame while the alert is on top, with the text that shows its body.
    /// </summary>
    public virtual void UpdateAlert(Text body)
    {
        body.text = Body;
    }
}

/// <summary>
/// An alert with buttons only; each button runs the callback given for it.
/// </summary>
public class AlertMessage : AlertBase
{
    private readonly UnityAction onCancel;
    private readonly UnityAction onOk;
    private readonly UnityAction onYes;
    private readonly UnityAction onReset;
    private readonly UnityAction<Text> onUpdate;

    public AlertMessage(string title, string body, ButtonsToShow buttons, UnityAction onCancel, UnityAction onOk, UnityAction onYes, UnityAction onReset, UnityAction<Text> onUpdate)
        : base(title, body, buttons)
    {
        this.onCancel = onCancel;
        this.onOk = onOk;
        this.onYes = onYes;
        this.onReset = onReset;
        this.onUpdate = onUpdate;
    }

    public override void Accept()
    {
        onOk?.Invoke();
        onYes?.Invoke();
    }

    public override void Cancel()
    {
        onCancel?.Invoke();
    }

    public override void Reset()
    {
        onReset?.Invoke();
    }

    public override void UpdateAlert(Text body)
    {
        base.UpdateAlert(body);
        onUpdate?.Invoke(body);
    }
}

/// <summary>
/// Asks for the password of a server before joining it.
/// </summary>
public class AlertJoinServer : AlertBase
{
    private readonly UnityAction onCancel;
    private readonly UnityAction<string> onOk;

    public AlertJoinServer(string title, string serverName, UnityAction onCancel, UnityAction<string> onOk)
        : base(title, serverName, ButtonsToShow.OkCancel)
    {
        this.onCancel = onCancel;
        this.onOk = onOk;
    }

    public string Password { get; set; } = "";

    public override void Accept()
    {
        onOk?.Invoke(Password);
    }

    public override void Cancel()
    {
        onCancel?.Invoke();
    }
}

/// <summary>
/// Asks for the name and the password of a server to host.
/// </summary>
public class AlertCreateServer : AlertBase
{
    private readonly UnityAction onCancel;
    private readonly UnityAction<string, string> onOk;

    public AlertCreateServer(string title, string defaultServerName, UnityAction onCancel, UnityAction<string, string> onOk)
        : base(title, "", ButtonsToShow.OkCancel)
    {
        ServerName = defaultServerName;
        this.onCancel = onCancel;
        this.onOk = onOk;
    }

    public string ServerName { get; set; }
    public string Password { get; set; } = "";

    public override void Accept()
    {
        onOk?.Invoke(ServerName, Password);
    }

    public override void Cancel()
    {
        onCancel?.Invoke();
    }
}
