using UnityEngine;

/// <summary>
/// This class can be used to communicate/handle UI of building specific details
/// </summary>
public class ZS_BuildingController : ZS_MonoBehaviour
{

}
