/// <summary>
/// Declares one method that takes a callback, constrained to
/// GlobalCallbackSystem.CallbackInterface, plus a collision type.
/// </summary>
public interface CollisionDetectionContainer_CallbackInner<CallbackInterface, CollisionType> where CallbackInterface : GlobalCallbackSystem.CallbackInterface
{
	void OnCallbackInner(CallbackInterface callbackinterface, CollisionType collisionType);
}
