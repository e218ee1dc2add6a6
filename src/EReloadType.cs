/// <summary>
/// Two reload kinds: MagazineReload at zero and BulletReload at one.
/// </summary>
public enum EReloadType
{
	MagazineReload,
	BulletReload
}
