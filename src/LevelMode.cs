using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Empty component; it has no behaviour beyond existing on a GameObject.
/// </summary>
public class LevelMode : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
