/// <summary>
/// Lists damage kinds from Unknown at zero to a closing End member.
/// </summary>
public enum EDamageType
{
	Unknown,
	Explosion,
	Fire,
	Bullet,
	Physical,
	Acid,
	Electricity,
	ChangeHealth,
	Laser,
	End
}
