/*
 * Abstract base that lets a networked object report whether it is a character or a building;
 * IsCharacter and IsBuilding compare the value the subclass returns from ElementType.
 */
using UnityEngine;

public abstract class ZS_WorldElement : ZS_NetworkedMonoBehaviour
{
	public enum EElementType
	{
		Character,
		Building
	}

	public abstract EElementType ElementType();

	public bool IsCharacter() {
		return ElementType() == EElementType.Character;
	}

	public bool IsBuilding() {
		return ElementType() == EElementType.Building;
	}
}
