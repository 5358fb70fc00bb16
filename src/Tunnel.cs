/*
 * When the player's car enters this trigger, the car is drawn one sorting order above this
 * tunnel's sprite and the first-curve renderer is put at the tunnel's own order. Collision then
 * switches from the head edge colliders to the tail ones.
 */
using UnityEngine;

public class Tunnel : MonoBehaviour
{
    private int depthValue;
    private SpriteRenderer _spriteRender;
    public EdgeCollider2D[] headCollider;
    public EdgeCollider2D[] tailCollider;
    public SpriteRenderer renderInFirstCurve;

    private void Awake()
    {
        _spriteRender = GetComponent<SpriteRenderer>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag.Equals(StringClass.PLAYER))
        {
            // GetLayer reads the SpriteRenderer cached in Awake; with a tunnel order of 5, the car
            // goes to 6 and the first-curve renderer to 5.
            col.gameObject.GetComponent<CarView>().SetSpriteLayer(GetLayer() + 1);
            renderInFirstCurve.sortingOrder = GetLayer();
            foreach (var item in headCollider)
            {
                item.enabled = false;
            }
            foreach (var item in tailCollider)
            {
                item.enabled = true;
            }
        }
    }
    public void Setlayer(int layer)
    {
        _spriteRender.sortingOrder = layer;
    }
    public int GetLayer()
    {
        return _spriteRender.sortingOrder;
    }
}
