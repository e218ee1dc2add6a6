/*
 * Saves and loads building layouts as JSON files in a "layouts" subfolder of the platform's shared
 * folder. The save button writes the building manager's current layout under the name typed in the
 * input field. Refresh rebuilds one button per ".layout" file, and pressing a button reads that
 * file back into the building manager and closes the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZS_NewInputSystemRequesterLayoutManager : ZS_NewInputSystemRequester
{
	private bool isShowing;

	[SerializeField]
	private InputField inputField;
	[SerializeField]
	private Button saveButton;
	[SerializeField]
	private RectTransform parent;
	[SerializeField]
	private RectTransform contentParent;
	[SerializeField]
	private Button buttonPrefab;
	/// <summary>
	/// Buttons spawned by the last Refresh; each one is destroyed before a rebuild.
	/// </summary>
	private List<Button> buttonList = new List<Button>();

	private const string kSubFolder = "layouts";
	private const string kExtension = ".layout";

	public override bool IsRequesterActive
	{
		get
		{
			return isShowing;
		}
	}

	protected void Awake()
	{
		// The prefab is only a template; Refresh activates each clone.
		buttonPrefab.gameObject.SetActive(false);
		ShowWindow(false);
		saveButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnSaveButtonPressed));
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	public override long UpdateRequester(ZS_NewInputSystemContainer container)
	{
		long bitmask = base.UpdateRequester(container);

		return bitmask;
	}

	private static string Folder
	{
		get {
			return PlatformIntegration.GetSharedFolder() + "/" + ZS_NewInputSystemRequesterLayoutManager.kSubFolder;
		}
	}

	private void OnSaveButtonPressed() {
		// An empty name is ignored, so no file named only ".layout" is written.
		if (inputField.text == "")
			return;

		string folder = Folder;

		if (!System.IO.Directory.Exists(folder))
			System.IO.Directory.CreateDirectory(folder);

		// Example: the name "base" gives <shared>/layouts/base.layout.
		string path = folder + "/" + inputField.text + kExtension;
		string json = JsonUtility.ToJson(SingletonBase<ZS_BuildingManager>.Instance.SaveLayout(), true);

		UnityEngine.Debug.Log("Saving to " + path + "\nContent: " + json);

		System.IO.File.WriteAllText(path, json);

		// Rebuilds the list so the new file shows up at once.
		Refresh();
	}

	private void LoadButtonPressed(Button button) {
		// The label holds the file name including its extension, so it joins directly onto Folder.
		string name = button.GetComponentInChildren<Text>().text;
		var layout = JsonUtility.FromJson<ZS_BuildingManager.BuildingLayout>(System.IO.File.ReadAllText(Folder + "/" + name));

		SingletonBase<ZS_BuildingManager>.Instance.LoadLayout(layout);

		ShowWindow(false);
	}

	private void ShowWindow(bool show) {
		isShowing = show;
		parent.gameObject.SetActive(isShowing);

		// The list is rebuilt from disk each time the window is shown.
		if (show)
			Refresh();
	}

	private void Refresh() {
		foreach (Button b in buttonList) {
			Destroy(b.gameObject);
		}

		buttonList.Clear();

		string folder = Folder;

		if (System.IO.Directory.Exists(folder)) {
			foreach (string path in System.IO.Directory.EnumerateFiles(folder)) {
				if (path.EndsWith(kExtension)) {
					Button button = GameObject.Instantiate<Button>(buttonPrefab, contentParent);
					Text text = button.GetComponentInChildren<Text>();
					// Example: with folder "S/layouts" and path "S/layouts/base.layout", Replace
					// leaves "/base.layout" and Substring(1) leaves "base.layout".
					string cut = path.Replace(folder, "").Substring(1);
					text.text = cut;
					// Each pass declares a new button variable, so every lambda loads its own
					// file.
					button.onClick.AddListener(() => { LoadButtonPressed(button); });
					button.gameObject.SetActive(true);

					buttonList.Add(button);
				}
			}
		}
	}

}
