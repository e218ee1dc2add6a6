using UnityEngine;
using static GlobalCallbackSystem;

/// <summary>
/// Trigger events relayed by ZS_CollisionDetection3D and ZS_CollisionDetection2D. As with the
/// collision interfaces, the 3D and 2D forms share method names and differ only in parameter types.
/// </summary>
public interface ZS_IOnTriggerEnter3D : CallbackInterface
{
	void CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject,
		Collider other);
}

public interface ZS_IOnTriggerEnter2D : CallbackInterface
{
	void CollisionDetection_OnTriggerEnter(ZS_CollisionDetection2D thisObject,
		Collider2D other);
}

public interface ZS_IOnTriggerStay3D : CallbackInterface
{
	void CollisionDetection_OnTriggerStay(ZS_CollisionDetection3D thisObject,
		Collider other);
}

public interface ZS_IOnTriggerStay2D : CallbackInterface
{
	void CollisionDetection_OnTriggerStay(ZS_CollisionDetection2D thisObject,
		Collider2D other);
}

public interface ZS_IOnTriggerExit3D : CallbackInterface
{
	void CollisionDetection_OnTriggerExit(ZS_CollisionDetection3D thisObject,
		Collider other);
}

public interface ZS_IOnTriggerExit2D : CallbackInterface
{
	void CollisionDetection_OnTriggerExit(ZS_CollisionDetection2D thisObject,
		Collider2D other);
}
