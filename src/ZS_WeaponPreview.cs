/*
 * Shows a rotating weapon model in a UI image. Each enable creates a render texture sized to the
 * RawImage's rectangle, has the child camera render into it and displays it on the image.
 * SpawnWeapon swaps in a new weapon under the rotation centre, which Update spins about its local
 * Y axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_WeaponPreview : ZS_MonoBehaviour
{
    [SerializeField]
    private float rotateSpeed;

    [SerializeField]
    private Transform rotateCentre;

    [SerializeField]
    private int layerMask;

    private ZS_WeaponBase spawnedWeapon;

    [SerializeField]
    private RawImage targetImage;

    [SerializeField]
    private Camera targetCamera;

    [SerializeField]
    private Transform cameraDistanceTransform;

    private RenderTexture renderTexture;


    protected void OnEnable()
    {
        // The camera is found among the children on every enable, replacing any assigned camera.
        targetCamera = GetComponentInChildren<Camera>();

        renderTexture = new RenderTexture(
            Mathf.RoundToInt(targetImage.rectTransform.rect.width),
            Mathf.RoundToInt(targetImage.rectTransform.rect.height),
            1);
        targetCamera.targetTexture = renderTexture;
        targetImage.texture = renderTexture;
    }

    protected void OnDisable()
    {
        // Each enable makes a new texture, so this one is destroyed, which releases it.
        Destroy(renderTexture);
    }

    protected void Update()
    {
        Transform t = rotateCentre.transform;
        Vector3 euler = t.localEulerAngles;
        // Advances by rotateSpeed degrees per second, independent of frame rate.
        euler.y += rotateSpeed * Time.deltaTime;
        t.localEulerAngles = euler;
    }

    public ZS_WeaponBase SpawnWeapon(ZS_WeaponBase weapon)
    {
        if (spawnedWeapon != null)
        {
            Destroy(spawnedWeapon.gameObject);
        }

        spawnedWeapon = ZS_WeaponBase.InstantiateWeapon(weapon, rotateCentre);
        spawnedWeapon.transform.position = rotateCentre.position;

        // Moves the camera back along local Z by the weapon's own UpgradeWindowDistance, so the
        // distance depends on which weapon is shown.
        cameraDistanceTransform.transform.localPosition = new Vector3(0, 0, -spawnedWeapon.UpgradeWindowDistance);

        // Applies layerMask as the preview layer to the rotation centre and the weapon now under
        // it.
        ZS_ShopSystemCharacterPreview.SetPreviewLayer(rotateCentre, layerMask);

        return spawnedWeapon;
    }
}
