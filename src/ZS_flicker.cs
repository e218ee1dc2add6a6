/*
 * Switches a light object off and on forever, after it stays on up to 3 seconds and then stays off
 * up to 2.
 */
using System.Collections;
using UnityEngine;

public class ZS_flicker : MonoBehaviour
{
    public GameObject _lightObject;

    private void Start()
    {
        StartCoroutine(startFlicker());
    }

    IEnumerator startFlicker()
    {

        // The loop ends only when this object is deactivated or destroyed.
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0f, 3f));
            _lightObject.gameObject.SetActive(false);
            yield return new WaitForSeconds(Random.Range(0f, 2f));
            _lightObject.gameObject.SetActive(true);
        }
    }
}
