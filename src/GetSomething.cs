using UnityEngine;
/// <summary>
/// Sets direct to down at start and logs it.
/// </summary>
public class GetSomething : MonoBehaviour
{
    enum direction
    {
        left,
        right,
        down,
        up
    }
    direction direct;
    // Start is called before the first frame update
    void Start()
    {
        direct = direction.down;
        Debug.Log(direct);
    }
}
