using UnityEngine;

/// <summary>
/// Component with no behaviour yet; it only marks objects it is attached to.
/// </summary>
public class ZS_HideObjects : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
