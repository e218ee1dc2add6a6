/*
 * Runs a menu scene: Start launches one coroutine that spawns up to ten enemy copies at x = _xPos
 * and a random z, and another that flashes a light forever, while Update spins the police car.
 * Awake must fill _light before Lightening first uses it.
 */
using System.Collections;
using UnityEngine;

public class ZS_MainMenuController : MonoBehaviour
{
    [SerializeField]
    GameObject _policeCar;
    public GameObject _enemy;
    public int _zPos;
    public int _enemyCounter;
    public GameObject _lightOBject;
    public Light _light;
    bool _flicker;
    public float _rotationSpeed = 2f;
    public int _xPos = -12;

    protected void Awake()
    {
        _light = _lightOBject.GetComponent<Light>();
    }

    protected void Start()
    {
        StartCoroutine(SpawnEnemies());
        StartCoroutine(Lightening());
    }

    IEnumerator SpawnEnemies()
    {
        while(_enemyCounter < 10)
        {
            // The int overload excludes the maximum, so z runs from -2 to 4.
            _zPos = Random.Range(-2, 5);
            Instantiate(_enemy, new Vector3(_xPos, 0.05f, _zPos), Quaternion.identity);
            yield return new WaitForSeconds(Random.Range(0, 6.5f));
            _enemyCounter += 1;
        }
    }
    IEnumerator Lightening()
    {
        Debug.Log("LIGHTENING");
        yield return new WaitForSeconds(Random.Range(0.5f, 6.5f));
        // The int overload gives 0 to 4, so some flashes stay dark.
        _light.intensity = Random.Range(0, 5);
        yield return new WaitForSeconds(Random.Range(0.1f, 0.9f));
        _light.intensity = 0;
        // Each call starts the next and then ends.
        StartCoroutine(Lightening());
    }

    protected void Update()
    {
        _policeCar.gameObject.transform.Rotate(Vector3.down * (_rotationSpeed * Time.deltaTime));
    }
}
