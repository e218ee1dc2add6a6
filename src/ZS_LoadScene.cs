using UnityEngine;
using UnityEngine.SceneManagement;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class ZS_LoadScene : ZS_MonoBehaviour
{
    [SerializeField]
    private bool loadInEditor = true;
    [SerializeField]
    private bool additiveLoad = true;

    [SerializeField]
    private string sceneName = "SCENE";

    [SerializeField]
    [ReadOnly]
    private bool valid;

    protected void Start()
    {
        LoadSceneMode loadSceneMode = additiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single;
        SceneManager.LoadScene(sceneName, loadSceneMode);
        Destroy(this);
    }
}
