using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows alerts to the player, one at a time: a new alert goes on top of the ones already shown,
/// and closing it shows the one below. Its input requester (on the same object) takes all input
/// while an alert is shown and cancels the top alert on CancelUI.
/// </summary>
public class AlertManager : PersistentSingleton<AlertManager>
{
    private readonly List<AlertBase> alerts = new List<AlertBase>();
    private Text titleText;
    private Text bodyText;

    public static void Initialise()
    {
        if (Instance == null)
        {
            new GameObject("AlertManager", typeof(AlertManager), typeof(ZS_NewInputSystemRequesterAlertManager));
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        titleText = CreateText("Title");
        bodyText = CreateText("Body");
    }

    private Text CreateText(string objectName)
    {
        GameObject child = new GameObject(objectName);
        child.transform.SetParent(transform, false);
        return child.AddComponent<Text>();
    }

    public bool CurrentlyShown { get { return alerts.Count > 0; } }

    public AlertBase Current { get { return alerts.Count > 0 ? alerts[alerts.Count - 1] : null; } }

    public static void Show(string title, string body, AlertBase.ButtonsToShow buttons = AlertBase.ButtonsToShow.Ok,
        UnityAction onCancel = null, UnityAction onOk = null, UnityAction onYes = null, UnityAction onReset = null, UnityAction<Text> onUpdate = null)
    {
        Push(new AlertMessage(title, body, buttons, onCancel, onOk, onYes, onReset, onUpdate));
    }

    public static void ShowInternalJoinServer(string serverName, UnityAction onCancel, UnityAction<string> onOk)
    {
        Push(new AlertJoinServer(LocalisationManager.GetLocalisationParsed("UI.ALERT.JOIN_SERVER.TITLE"), serverName, onCancel, onOk));
    }

    public static void ShowCreateServer(string defaultServerName, UnityAction onCancel, UnityAction<string, string> onOk)
    {
        Push(new AlertCreateServer(LocalisationManager.GetLocalisationParsed("UI.ALERT.CREATE_SERVER.TITLE"), defaultServerName, onCancel, onOk));
    }

    private static void Push(AlertBase alert)
    {
        Initialise();
        Instance.alerts.Add(alert);
        Instance.ShowTop();
    }

    private void ShowTop()
    {
        AlertBase top = Current;
        titleText.text = top != null ? top.Title : "";
        bodyText.text = top != null ? top.Body : "";
    }

    private AlertBase Pop()
    {
        AlertBase top = Current;
        if (top != null)
        {
            alerts.RemoveAt(alerts.Count - 1);
            ShowTop();
        }
        return top;
    }

    /// <summary>
    /// The affirmative button of the top alert: it closes and runs its callback.
    /// </summary>
    public void AcceptAlertTop()
    {
        Pop()?.Accept();
    }

    /// <summary>
    /// The cancel button of the top alert: it closes and runs its cancel callback.
    /// </summary>
    public void CancelAlertTop()
    {
        Pop()?.Cancel();
    }

    /// <summary>
    /// The reset button of the top alert, which stays shown.
    /// </summary>
    public void ResetAlertTop()
    {
        Current?.Reset();
    }

    /// <summary>
    /// Closes the top alert without running any of its callbacks, for when what it asked about has
    /// gone away.
    /// </summary>
    public void CancelAlert()
    {
        Pop();
    }

    protected void Update()
    {
        Current?.UpdateAlert(bodyText);
    }
}
