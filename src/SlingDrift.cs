/*
 * Stretches and rotates a sprite, and exposes its sorting order as layer.
 */
using UnityEngine;

public class SlingDrift : MonoBehaviour
{
    SpriteRenderer spriteRender;
    public int layer {
        get { return spriteRender.sortingOrder; }
        set { spriteRender.sortingOrder = value; }
    }
    void Awake() {
        spriteRender = GetComponent<SpriteRenderer>();
    }
    public void SetSlingLenghtAndRotate(float lenght, float rotate) {
        // The height is twice lenght; size takes effect only in a sliced or tiled draw mode.
        spriteRender.size = new Vector2(spriteRender.size.x, lenght * 2);
        transform.eulerAngles = new Vector3(0, 0, rotate);
    }
}
