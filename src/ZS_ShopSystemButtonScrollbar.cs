/*
 * Keeps a scrollbar in step with the selected shop tab. Switch-tab events set a target on the
 * transition. Update advances the transition each frame, and the transition writes each new value
 * back through UpdateValue.
 */
using UnityEngine;
using UnityEngine.UI;
using Slate;

public class ZS_ShopSystemButtonScrollbar : ZS_UIElement
{
	[UnityEngine.SerializeField]
	Scrollbar					scrollBar;

	[UnityEngine.SerializeField]
	ZS_TransitionContainer		transition;

	[UnityEngine.SerializeField]
	ZS_ShopSystemTabsUI[]		tabs;



	protected override void OnInitialse ()
	{
		base.OnInitialse ();

		ListenForEvent<ZS_UIEvent_SwitchTab>(OnEvent_SwitchTab);


		transition.Callback = UpdateValue;
		transition.SetTarget(0, true);

		int activatedtabs = 0;
		foreach (var t in tabs)
		{
			if (t.IsTabActive())
				activatedtabs++;
		}

		scrollBar.size = 1.0f / activatedtabs;
	}

	protected override void OnValidate ()
	{
		base.OnValidate ();
		
	}

	protected void Update()
	{
		transition.Update(Time.deltaTime);
	}



	void OnEvent_SwitchTab(ZS_UIEvent_SwitchTab switchTab)
	{
		int elementIndex = 0;
		int activeElementIndex = 0;

		for (int i = 0; i < transform.childCount; ++i)
		{
			Component c = transform.GetChild(i);

			if (c.gameObject == switchTab.element.gameObject)
			{
				elementIndex = activeElementIndex;
			}

			if (c.gameObject.activeSelf)
			{
				++activeElementIndex;
			}
		}

		// The target is the number of active children before the switched one, divided by the
		// active count minus one. With four active children and the third one chosen, the target
		// is 2 / 3.
		transition.SetTarget((float) elementIndex / (activeElementIndex - 1));
	}

	void UpdateValue(float value)
	{
		scrollBar.value = value;
	}

}
