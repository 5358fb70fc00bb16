/*
 * Controls how the car looks. On start it sets the sprite from ShopManager's list using the saved
 * CarId and attaches extra effects for some cars. During play it draws skid lines from two wheels
 * while drifting and places or hides the drift sling. It turns the sprite black on a crash and
 * back to white on revive.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarView : MonoBehaviour
{
    private SpriteRenderer _sprite;

    [SerializeField] private Transform[] wheels;
    [SerializeField] private GameObject wheelRim_p;

    [SerializeField] private List<LineRenderer> wheelRim;

    [SerializeField] private Transform contain;

    private float _timeLimit = 0.1f;
    [SerializeField] private SlingDrift slingDrift;

    private float _time;

    private void Awake()
    {
        _sprite = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        // GetInt returns 0 when CarId was never saved, so a fresh install shows the first sprite.
        var id = PlayerPrefs.GetInt("CarId");
        if (ShopManager.instance)
        {
            var carsSprite = ShopManager.instance.carsSprite.carSprites;
            _sprite.sprite = carsSprite[id];
            var carSpriteName = carsSprite[id].name;
            // Effects are matched by sprite-name prefix, while the id-0 check below is separate,
            // so a single car can receive more than one effect.
            if (carSpriteName.StartsWith("car6"))
            {
                var efx = Instantiate(ShopManager.instance.carsSprite.sixCarEfx, transform);
                efx.transform.localScale = Vector3.one * 5;
                efx.transform.localPosition = new Vector3(0, -0.75f, -0.05f);
            }
            if (carSpriteName.StartsWith("car7"))
            {
                var efx = Instantiate(ShopManager.instance.carsSprite.sevenCarEfx, transform);
                efx.transform.localScale = Vector3.one * 5;
                efx.transform.localPosition = new Vector3(0, -0.75f, -0.05f);
            }
            
            if (id == 0)
            {
                var efx = Instantiate(ShopManager.instance.carsSprite.firstCarEfx, transform);
                efx.transform.localScale = Vector3.one * 5;
                efx.transform.localPosition = new Vector3(0, -0.75f, -0.05f);
            }

        }
    }

    public void SetSpriteLayer(int layer)
    {
        _sprite.sortingOrder = layer;
    }

    public int GetSpriteLayer()
    {
        return _sprite.sortingOrder;
    }

    public void WheelRimWhenDrift()
    {
        // New lines are made only while the list holds fewer than two. Each one is destroyed after
        // 4 seconds.
        if (wheelRim.Count < 2)
        {
            for (var i = 0; i < 2; i++)
            {
                var wheelObject = Instantiate(wheelRim_p, contain);
                wheelRim.Add(wheelObject.GetComponent<LineRenderer>());
                wheelRim[i].positionCount = 0;
                Destroy(wheelObject,4);
            }
        }

        for (var i = 0; i < 2; i++)
        {
            // A destroyed LineRenderer tests false, so its wheel is skipped. It stays in the list
            // until DeleteWheelRims replaces the list, and then the next drift creates fresh
            // lines.
            if (wheelRim[i])
            {
                // Each call appends the wheel's current position as a new point, so calling this
                // every drift frame traces a trail.
                wheelRim[i].positionCount++;
                wheelRim[i].SetPosition(wheelRim[i].positionCount - 1, wheels[i].position);
            }
        }
    }

    public void SetSlingDrift(Vector2 position,float lenght,float rotate)
    {
        slingDrift.gameObject.SetActive(true);
        slingDrift.transform.position = position;
        slingDrift.SetSlingLenghtAndRotate(lenght,rotate);
    }

    public void CarGotBurned()
    {
        _sprite.color = Color.black;
    }

    public void HideSling()
    {
        slingDrift.gameObject.SetActive(false);
    }

    public void DeleteWheelRims()
    {
        // Replacing the list leaves the old line objects in the scene, where their pending
        // 4-second destroy still removes them.
        wheelRim = new List<LineRenderer>();
    }

    public void CarRevive()
    {
        _sprite.color = Color.white;
    }
}
