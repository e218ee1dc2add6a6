/// <summary>
/// Body types of the player characters, as the index ZS_ConnectedPlayerObject.BodyType holds.
/// </summary>
public static class ClothingType
{
	public const int MALE = 0;
}
