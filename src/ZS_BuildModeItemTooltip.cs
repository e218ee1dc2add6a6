/*
 * Floating tooltip for a hovered build-mode entry. UpdateInformation fills the name, tier, minimum
 * price and description, and a placed-of-max line when the placement has a building limit; a null
 * placement hides the whole tooltip. UpdatePosition puts it at the cursor and shifts it left so it
 * stays inside the right screen edge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ZS_BuildModeItemTooltip : ZS_UIElementBase
{
	[SerializeField]
	private ZS_TextObjectUI elementName;
	[SerializeField]
	private ZS_TextObjectUI elementTier;
	[SerializeField]
	private ZS_TextObjectUI elementPrice;
	[SerializeField]
	private ZS_TextObjectUI elementDescription;
	[SerializeField]
	private ZS_TextObjectUI elementLimits;

	[SerializeField]
	private LocalisedString limitsString;

	protected void Awake()
	{
		elementName.Start(this);
		elementTier.Start(this);
		elementPrice.Start(this);
		elementDescription.Start(this);

		// Hidden until an entry is hovered.
		gameObject.SetActive(false);
	}

	public void UpdateInformation(ZS_Placement placement)
	{
		if(placement != null)
		{
			gameObject.SetActive(true);

			elementName.UpdateText(placement.PlacementName);
			elementPrice.UpdateText(placement.CostToBuildMinimum(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity).Value);
			elementTier.UpdateText(placement.PlacementTier);
			elementDescription.UpdateText(placement.PlacementTooltipDescription);

			ZS_BuildingLimit limit = placement.BuildingLimit;
			elementLimits.Enable(limit != null);
			if(limit != null)
			{
				int current = ZS_BuildingManager.Instance.BuildingsPlaced(limit);
				int max = limit.MaxCount;

				string limitsMessage = limitsString;
				// limitsString takes the placed count as {0} and the limit as {1}, e.g. 2 and 5.
				elementLimits.UpdateTextDirect(string.Format(limitsMessage, current, max));
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void UpdatePosition(ZS_Vector2 position)
	{
		Vector2 screenSize = TTScreen.currentScreenSize;
		RectTransform rect = (RectTransform)transform;
		position.y += 1; // this is to move it slightly above the cursor
		ZS_Vector3 positionConverted = position.XYZ(rect.position.z);
		// e.g. on a 1920-wide screen, a width of 300 at x 1800 gives xMax 2100, so x moves left by
		// 180 to 1620.
		float width = rect.rect.width - rect.rect.x;

		float xMax = positionConverted.x + width;
		if(screenSize.x < xMax)
		{
			positionConverted.x -= xMax - screenSize.x;
		}

		transform.position = positionConverted;
	}
}
