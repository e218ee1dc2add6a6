using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows alerts to the player, one at a time: a new alert goes on top of the ones already shown,
/// and closing it shows the one below. Its input requester (on the same object) takes all input
/// while an alert is shown and cancels the top alert on CancelUI. The top alert shows the buttons it
/// asks for (Ok or Yes, Cancel or No, Reset) and the fields it reads (server name, password).
/// </summary>
public class AlertManager : PersistentSingleton<AlertManager>
{
    private readonly List<AlertBase> alerts = new List<AlertBase>();
    private Text titleText;
    private Text bodyText;
    private Button okButton;
    private Button cancelButton;
    private Button resetButton;
    private InputField serverNameField;
    private InputField passwordField;

    public static void Initialise()
    {
        if (Instance == null)
        {
            // An alert shows over the screen that asked for it: its requester leaves the HUD's elements as they are.
            Instantiate(Resources.Load<AlertManager>("Helpers/AlertManager"));
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        titleText = CreateText("Title");
        bodyText = CreateText("Body");
        okButton = CreateButton("Ok", AcceptAlertTop);
        cancelButton = CreateButton("Cancel", CancelAlertTop);
        resetButton = CreateButton("Reset", ResetAlertTop);
        serverNameField = CreateInputField("ServerName", InputField.ContentType.Standard, value =>
        {
            if (Current is AlertCreateServer create) create.ServerName = value;
        });
        passwordField = CreateInputField("Password", InputField.ContentType.Password, value =>
        {
            if (Current is AlertCreateServer create) create.Password = value;
            if (Current is AlertJoinServer join) join.Password = value;
        });
        ShowTop();
    }

    private Text CreateText(string objectName)
    {
        GameObject child = new GameObject(objectName);
        child.transform.SetParent(transform, false);
        return child.AddComponent<Text>();
    }

    private Button CreateButton(string objectName, UnityAction onClick)
    {
        Button button = CreateText(objectName).gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    private InputField CreateInputField(string objectName, InputField.ContentType contentType, UnityAction<string> onValueChanged)
    {
        Text text = CreateText(objectName);
        InputField field = text.gameObject.AddComponent<InputField>();
        field.textComponent = text;
        field.contentType = contentType;
        field.onValueChanged.AddListener(onValueChanged);
        return field;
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
        okButton.gameObject.SetActive(top != null);
        cancelButton.gameObject.SetActive(top != null && top.Buttons != AlertBase.ButtonsToShow.Ok);
        resetButton.gameObject.SetActive(top != null && top.Buttons == AlertBase.ButtonsToShow.OK_Cancel_Reset);
        serverNameField.gameObject.SetActive(top is AlertCreateServer);
        passwordField.gameObject.SetActive(top is AlertCreateServer || top is AlertJoinServer);
        if (top is AlertCreateServer create)
        {
            serverNameField.SetTextWithoutNotify(create.ServerName);
            passwordField.SetTextWithoutNotify(create.Password);
        }
        if (top is AlertJoinServer join)
        {
            passwordField.SetTextWithoutNotify(join.Password);
        }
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
