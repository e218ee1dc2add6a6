/*
 * Logs the Linear falloff multiplier for distances 0 through 5 at range 5 so the curve can be read
 * in the test output. It asserts nothing, so it passes unless FalloffApply throws.
 */
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Debug = UnityEngine.Debug;

public class ZS_GameUtilitiesTest
{
	[Test]
	public void TestFalloff()
	{
		string result = "";

		float distance = 0.0f;
		// Expected multipliers are 1, 0.8, 0.6, 0.4, 0.2 and 0, to float precision, falling by 0.2
		// per unit of distance.
		result += string.Format("distance = {0}; range = {1}; damage = {2}\n", distance, 5.0f, ZS_GameUtilities.FalloffApply(ZS_GameUtilities.FalloffDamageModel.Linear, distance, 5.0f));

		distance = 1.0f;
		result += string.Format("distance = {0}; range = {1}; damage = {2}\n", distance, 5.0f, ZS_GameUtilities.FalloffApply(ZS_GameUtilities.FalloffDamageModel.Linear, distance, 5.0f));

		distance = 2.0f;
		result += string.Format("distance = {0}; range = {1}; damage = {2}\n", distance, 5.0f, ZS_GameUtilities.FalloffApply(ZS_GameUtilities.FalloffDamageModel.Linear, distance, 5.0f));

		distance = 3.0f;
		result += string.Format("distance = {0}; range = {1}; damage = {2}\n", distance, 5.0f, ZS_GameUtilities.FalloffApply(ZS_GameUtilities.FalloffDamageModel.Linear, distance, 5.0f));

		distance = 4.0f;
		result += string.Format("distance = {0}; range = {1}; damage = {2}\n", distance, 5.0f, ZS_GameUtilities.FalloffApply(ZS_GameUtilities.FalloffDamageModel.Linear, distance, 5.0f));

		distance = 5.0f;
		result += string.Format("distance = {0}; range = {1}; damage = {2}\n", distance, 5.0f, ZS_GameUtilities.FalloffApply(ZS_GameUtilities.FalloffDamageModel.Linear, distance, 5.0f));

		Debug.Log(result);
	}
}
