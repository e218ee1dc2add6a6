/*
 * Base for a click-to-open leaderboard filter. Subclasses supply name/index pairs, and
 * initialisation makes one clone of the hidden entry template per pair, bound back to this
 * dropdown. A click on the control toggles the window. An entry's press calls Selected, which
 * closes the window and which subclasses extend to broadcast the choice. SelectedChanged sets the
 * caption from an index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ZS_LeaderboardDropdown : ZS_UIElement, IPointerClickHandler, IEventSystemHandler
{
	[SerializeField]
	private RectTransform dropdownWindow;
	[SerializeField]
	private ZS_LeaderboardDropdownEntry entryPrefab;
	[SerializeField]
	private Text currentEntryText;
	[SerializeField]
	private ImageTransition buttons;
	[SerializeField]
	private ZS_TrackMouseOverCollection collection;
	private List<ZS_LeaderboardDropdown.Entry> entries = new List<ZS_LeaderboardDropdown.Entry>();
	private ZS_LeaderboardDropdown.EntryOptions[] entryOptions;

	protected abstract ZS_LeaderboardDropdown.EntryOptions[] GetEntries();

	public bool IsActive
	{
		get
		{
			// The open state is read from the window object's own active flag, so the property and
			// the window cannot disagree.
			return this.dropdownWindow.gameObject.activeSelf;
		}
	}

	protected void Update()
	{
		// While open, a left or right mouse-button release outside the tracked collection closes
		// the menu; the single | evaluates both key checks.
		if (!this.IsActive || !(Input.GetKeyUp(KeyCode.Mouse0) | Input.GetKeyUp(KeyCode.Mouse1)) || this.collection.MouseOver)
			return;
		this.HideMenu();
	}

	protected override void OnInitialse()
	{
		base.OnInitialse();
		// The menu starts closed and the template is hidden, so only the clones appear in the
		// list.
		this.HideMenu();
		this.entryPrefab.gameObject.SetActive(false);
		this.entryOptions = this.GetEntries();
		for (int index = 0; index < this.entryOptions.Length; ++index)
		{
			ZS_LeaderboardDropdown.EntryOptions entryOption = this.entryOptions[index];
			ZS_LeaderboardDropdown.Entry entry;
			entry.entry = Object.Instantiate<ZS_LeaderboardDropdownEntry>(this.entryPrefab, this.entryPrefab.transform.parent);
			entry.entry.Set(this, entryOption.name, entryOption.index);
			entry.entry.gameObject.SetActive(true);
			this.entries.Add(entry);
		}
	}

	protected void SelectedChanged(int index)
	{
		// Matching is by each option's index field, not its array position; an index with no match
		// leaves the caption unchanged.
		foreach (ZS_LeaderboardDropdown.EntryOptions entryOption in this.entryOptions)
		{
			if (entryOption.index == index)
			{
				this.currentEntryText.text = entryOption.name;
				break;
			}
		}
	}

	public virtual void Selected(int index)
	{
		this.HideMenu();
	}

	private void ToggleMenu()
	{
		if (this.IsActive)
			this.HideMenu();
		else
			this.ShowMenu();
	}

	private void ShowMenu()
	{
		this.dropdownWindow.gameObject.SetActive(true);
		this.buttons.SetTargetAlpha(1f);
	}

	private void HideMenu()
	{
		this.dropdownWindow.gameObject.SetActive(false);
		this.buttons.SetTargetAlpha(0.0f);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		this.ToggleMenu();
	}

	protected struct EntryOptions
	{
		public string name;
		public int index;

		public EntryOptions(string name, int index)
		{
			this.name = name;
			this.index = index;
		}
	}

	private struct Entry
	{
		public ZS_LeaderboardDropdownEntry entry;
	}
}
