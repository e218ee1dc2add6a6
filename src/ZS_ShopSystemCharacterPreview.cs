using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Slate;

/// <summary>
/// Renders a character model into a RawImage through a camera onto a render texture, and rotates it
/// by horizontal drag.
/// </summary>
public class ZS_ShopSystemCharacterPreview : ZS_UIElement, IDragHandler
{
	[UnityEngine.SerializeField]
	RawImage						characterPreview;

	Camera							targetCamera;
	RenderTexture					renderTexture;


	[UnityEngine.SerializeField]
	ZS_CharacterPreview				characterPreviewObject;

	[UnityEngine.SerializeField]
	LayerMask						previewLayer;

	[UnityEngine.SerializeField]
	AnimatorOverrideController		defaultPreviewController;


	static AnimatorVariable kAnimatorShopPreview		= "ShopPreview";


	// Drag rotation
	float rotateDrag = 0.1f;
	float currentRotateSpeed;


	//weapons
	ZS_WeaponBase			nextWeapon;
	ZS_ItemSelector.WeaponSlot nextSlot;


	bool isActivated;


	protected override void OnValidate ()
	{
		base.OnValidate ();
	}


	protected override void OnInitialse()
	{
		base.OnInitialse();

		ListenForEvent<ZS_UIEvent_SetPreviewWeapon>(OnEvent_SetPreviewWeapon);
	}

	void OnEvent_SetPreviewWeapon(ZS_UIEvent_SetPreviewWeapon setPreviewWeapon)
	{
		// A preview event can arrive before activation, so Create is called here too and its guard
		// stops a second setup.
		Create();

		SetWeapon(setPreviewWeapon.prefab, setPreviewWeapon.weaponSlot);
	}

	void SetWeapon(ZS_WeaponBase weapon, ZS_ItemSelector.WeaponSlot slot)
	{
		ZS_ItemSelector itemSelection = characterPreviewObject.ItemSelection;
		
		// Draw triggering is turned off so equipping shows the weapon at once without a draw
		// animation.
		itemSelection.TriggerDraw = false;

		if (weapon != null)
		{
			// equip the weapon we're supplied
			itemSelection.SetWeaponPrefab(slot, weapon);
			itemSelection.EquipWeaponIndex(slot, true);
		}
		else
		{
			// We want to just unequip, and let the player be holster
			itemSelection.UnEquip();

			// We also need to ensure the player is aiming
			itemSelection.WeaponAnimator.OverrideController(defaultPreviewController);
		}


		itemSelection.AnimatorEvents.SetBool(ref kAnimatorShopPreview, true);
		SetPreviewLayer();
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Dragging cancels any leftover spin, so the model follows the pointer only.
		currentRotateSpeed = 0.0f;

		// Negated so dragging right turns the model the other way to screen x.
		RotateBy(-eventData.delta.x);
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		
		Create();
	}

	void Create()
	{
		// Prevent double activation
		if (isActivated)
			return;

		isActivated = true;

		targetCamera = characterPreviewObject.GetComponentInChildren<Camera>(true);
		UnityUtilities.LightAssert(targetCamera != null, "targetCamera");

		characterPreviewObject.Initialise(SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.BodyInfo);

		// Ensure we set the renderer to be the preview
		//@NOTE: Raw image represent the texture by 1px of screen == 1px of texture, so we make our 
		// texture as big as the rectangle 
		renderTexture = new RenderTexture(
			Mathf.RoundToInt(characterPreview.rectTransform.rect.width),
			Mathf.RoundToInt(characterPreview.rectTransform.rect.height),
			1
		);


		UnityUtilities.LightAssert(targetCamera != null, "targetCamera");
		targetCamera.targetTexture = renderTexture;

		UnityUtilities.LightAssert(characterPreview != null, "characterPreview");
		characterPreview.texture = renderTexture;

		UnityUtilities.LightAssert(characterPreviewObject != null, "characterPreviewObject");
		characterPreviewObject.gameObject.SetActive(true);
		characterPreviewObject.ItemSelection.AnimatorEvents.SetBool(ref kAnimatorShopPreview, true);
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		isActivated = false;

		// Destroy our character if it exists
		if (characterPreviewObject != null)
		{ 
			characterPreviewObject.gameObject.SetActive(false);
		}
		
		// The texture is detached from the camera and image, then destroyed, which releases it.
		if (renderTexture != null)
		{
			if (targetCamera != null && targetCamera.targetTexture == renderTexture)
				targetCamera.targetTexture = null;
			if (characterPreview != null && characterPreview.texture == renderTexture)
				characterPreview.texture = null;
			UnityEngine.Object.Destroy(renderTexture);
		}
		renderTexture = null;
	}

	protected void Update()
	{
		// Update our rotation speed
		currentRotateSpeed /= rotateDrag;
		

		// Rotate by the rotate speed
		RotateBy(Time.deltaTime * currentRotateSpeed);

	}

	void RotateBy(float rotation)
	{
		Transform t = characterPreviewObject.RotationTransform.transform;

		Vector3 val = t.localEulerAngles;
		val.y += rotation;
		t.localEulerAngles = val;
	}

	public static void SetPreviewLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		int count = t.childCount;
		for (int i = 0; i < count; ++i)
		{
			SetPreviewLayer(t.GetChild(i), layer);
		}
	}

	/// <summary>
	/// Uses the lowest set bit of the mask as the layer index, e.g. a mask of 0b1000 gives layer 3;
	/// an empty mask gives layer 0.
	/// </summary>
	void SetPreviewLayer()
	{
		int layerIndex = 0;
		LayerMask lm = previewLayer;
		while (((int) lm & 1) != 1 && lm != 0)
		{
			lm >>= 1;
			layerIndex++;
		}

		SetPreviewLayer(characterPreviewObject.transform, layerIndex);
	}
}
