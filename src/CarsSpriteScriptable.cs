/*
 * Asset holding the shop's car sprites, extra effect prefabs, and prices matched to sprites by
 * name prefix.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class CarsSpriteScriptable : ScriptableObject
{
    public Sprite[] carSprites;
    public GameObject firstCarEfx;
    public GameObject sixCarEfx;
    public GameObject sevenCarEfx;

    /// <summary>
    /// ShopManager takes the first entry whose carType prefixes a sprite name.
    /// </summary>
    public List<CarPrice> carPrices;
}

[System.Serializable]
public class CarPrice
{
    public string carType;
    public int price;
}
