/*
 * Asset holding the camera-distance thresholds that ZS_LODSystemData compares to choose a detail
 * level.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "lodgroup.asset", menuName = "ZombieSurvival/LOD group")]
public class ZS_LODGroup : ScriptableObject {
	public float lod1_distance		= 10;
	public float lod2_distance		= 20;
	public float lodcull_distance	= 50;
}
