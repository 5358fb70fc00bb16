/*
 * Builds the car shop: one cell per sprite in the CarsSpriteScriptable, with price, ownership and
 * selection restored from JSON in PlayerPrefs. Buying, selecting and the paid random unlock all go
 * through ActiveCar, which moves the single active flag, saves the list, reattaches the selection
 * triangle and ring, scales the picked image and scrolls to it. Coins are reread from PlayerPrefs
 * before each purchase. A car's id doubles as its index into both the cell list and the saved
 * list, so the order of carSprites must stay stable across saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ShopManager : MonoBehaviour
{
    public static ShopManager instance { get; private set; }

    //data lưu spirtes của car
    public CarsSpriteScriptable carsSprite;

    //list của các ô chứa car
    private List<CarShop> l_carShop = new List<CarShop>();

    //load và lưu data cho việc xử lí owned và isactive
    private ListCarData listCarData = new ListCarData();

    public Text goldText;

    public bool renderCarShop;

    //content chứa các carÔ hoặc carshop 
    [SerializeField]
    private Transform _content;

    //Prefab ô car
    [SerializeField]
    private GameObject carShopPrefab;

    //particle smoke khi buying car
    [SerializeField]
    private GameObject particle_smokeBuyingCar;

    //Object của triangle được cho vào chính giữa car đang isActive
    [SerializeField]
    private GameObject triangleSelect;

    //vòng tròn hiển thị khi car được pick
    [SerializeField]
    private GameObject ringPickedCar;

    //khi click vào ô shopcar sẽ di chuyển scale theo lượng cho sẳn 
    private float scaleCarPickedAmount = 1.25f;
    /// <summary>
    /// Coins charged by RandomCarsInShop, and only when an unowned car was unlocked.
    /// </summary>
    private int priceRandom = 100;

    //vị trí của content khi car đang isactive
    [SerializeField]
    private ScrollSnapRect scrollSnap;

    //object của ShopCar đang Isactive
    private CarShop carIsActive;

    //số tiền của player có 
    private int coinHave;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // With renderCarShop off no cells are built, and l_carShop stays empty.
        if (renderCarShop)
        {
            // GetInt returns 0 when no coins were ever saved.
            coinHave = PlayerPrefs.GetInt(StringClass.COIN_SAVE);
            if (goldText)
            {
                goldText.text = coinHave.ToString();
            }

            bool dataHasSaved = LoadData();
            // Each pass makes a cell, prices it, restores or creates its saved state, adds effects
            // and appends it to l_carShop, whose index must match the car id.
            for (int i = 0; i < carsSprite.carSprites.Length; i++)
            {
                CarShop _tempCarShop = Instantiate(carShopPrefab, _content).GetComponent<CarShop>();
                _tempCarShop._image.sprite = carsSprite.carSprites[i];

                string carName = carsSprite.carSprites[i].name;

                // Every sprite name must start with some carType; the first match in list order
                // wins, so a carType car1 would also match a sprite car10.
                _tempCarShop.price = carsSprite.carPrices.Find(x => carName.StartsWith(x.carType)).price;
                _tempCarShop.carPriceText.text = _tempCarShop.price.ToString();

                //Đã có save data
                if (dataHasSaved && i < listCarData.listCarData.Count)
                {
                    // Saved data is read by position; cars added after a save are past the saved
                    // list and are set up as new.
                    _tempCarShop.id = listCarData.listCarData[i].id;
                    _tempCarShop.isActive = listCarData.listCarData[i].isActive;
                    if (_tempCarShop.isActive)
                    {
                        carIsActive = _tempCarShop;
                    }

                    _tempCarShop.isOwn = listCarData.listCarData[i].isOwn;
                }
                else
                {
                    // A new car's id is its index; car 0 starts owned and active so a first launch
                    // has a selection.
                    _tempCarShop.id = i;
                    _tempCarShop.isActive = false;
                    _tempCarShop.isOwn = false;

                    if (i == 0)
                    {
                        _tempCarShop.isOwn = true;
                        _tempCarShop.isActive = true;
                    }

                    if (_tempCarShop.isActive)
                    {
                        carIsActive = _tempCarShop;
                    }

                    //tạo 1 carData mới và lưu nó vào listCarData để save,ở những lần save sau sẽ gọi SaveData để lưu tất cả car
                    CarData _carData = new CarData();
                    _carData.id = _tempCarShop.id;
                    _carData.isActive = _tempCarShop.isActive;
                    _carData.isOwn = _tempCarShop.isOwn;

                    listCarData.listCarData.Add(_carData);
                    // Saving inside the loop writes the whole list once per new car.
                    SaveData();
                }

                // Effects go to cells named car6 and car7 and to the first cell; one cell can get
                // more than one.
                if (carsSprite.carSprites[i].name.StartsWith("car6"))
                {
                    GameObject _spawnEfx = Instantiate(carsSprite.sixCarEfx, _tempCarShop.transform);
                    _spawnEfx.transform.localScale = Vector3.one * 500;
                    _spawnEfx.transform.localPosition = new Vector3(0, 0, -50);
                }

                if (carsSprite.carSprites[i].name.StartsWith("car7"))
                {
                    GameObject _spawnEfx = Instantiate(carsSprite.sevenCarEfx, _tempCarShop.transform);
                    _spawnEfx.transform.localScale = Vector3.one * 500;
                    _spawnEfx.transform.localPosition = new Vector3(0, 0, -50);
                }

                if (i == 0)
                {
                    GameObject _spawnEfx = Instantiate(carsSprite.firstCarEfx, _tempCarShop.transform);
                    _spawnEfx.transform.localScale = Vector3.one * 500;
                    _spawnEfx.transform.localPosition = new Vector3(0, 0, -50);
                }

                l_carShop.Add(_tempCarShop);
            }

            // Relies on the loop having found a cell with isActive true, which the new-save path
            // gives through car 0.
            carIsActive._image.transform.localScale = Vector3.one * scaleCarPickedAmount;
            triangleSelect.transform.parent = carIsActive.transform;
            triangleSelect.transform.position = carIsActive.trianglePos.position;
            if (!ringPickedCar.activeInHierarchy)
            {
                ringPickedCar.SetActive(true);
            }

            ringPickedCar.transform.parent = carIsActive.transform;
            ringPickedCar.transform.localPosition = Vector3.zero;
            ringPickedCar.transform.localEulerAngles = Vector3.zero;

            if (scrollSnap)
            {
                // At 200000 units per second the slide finishes in its first step, so the shop
                // opens already on the active car.
                scrollSnap.SetPosAt(GetIDCarActive(), 200000f);
            }
        }
    }

    /// <summary>
    /// Returns false when no car data is saved, since GetString yields an empty string for a
    /// missing key; on true, listCarData is replaced by the parsed list.
    /// </summary>
    private bool LoadData()
    {
        string _jsonString = PlayerPrefs.GetString(StringClass.CAR_DATA);
        if (_jsonString == "")
        {
            return false;
        }
        else
        {
            listCarData = JsonUtility.FromJson<ListCarData>(_jsonString);
            return true;
        }
    }

    private void SaveData()
    {
        string json = JsonUtility.ToJson(listCarData);
        PlayerPrefs.SetString(StringClass.CAR_DATA, json);
    }

    public void SelectCar(CarShop _car)
    {
        // Selection reuses ActiveCar without touching coins.
        ActiveCar(_car.id);
    }

    public void BuyCar(CarShop _car)
    {
        coinHave = PlayerPrefs.GetInt(StringClass.COIN_SAVE);
        // Too few coins leaves everything unchanged, with no feedback.
        if (_car.price <= coinHave)
        {
            coinHave -= _car.price;
            PlayerPrefs.SetInt(StringClass.COIN_SAVE, coinHave);
            if (goldText)
            {
                goldText.text = coinHave.ToString();
            }


            // Parented to the cell so the smoke moves with the scrolled content.
            GameObject _smoke = Instantiate(particle_smokeBuyingCar, _car.transform.position,
                Quaternion.identity);
            _smoke.transform.parent = _car.transform;

            ActiveCar(_car.id);

            SoundManager.instance.PlayBuyingSound();
        }
    }

    public void OnButtonWatchAds()
    {
    }

    /// <summary>
    /// carID indexes l_carShop and the car's id indexes listCarData, so both rely on id equalling
    /// position. The old active car is reset before carIsActive changes; when carID is already
    /// active, old and new are the same cell, so it is reset and then set active again and ends
    /// selected.
    /// </summary>
    private void ActiveCar(int carID)
    {
        CarShop _carActiveTemp = l_carShop[carID];
        _carActiveTemp.isOwn = true;
        _carActiveTemp.isActive = true;
        //Set iActive thằng cũ là false;
        if (carIsActive)
        {
            //Scale lại những car không Active
            carIsActive._image.transform.localScale = Vector3.one;
            Debug.Log(carIsActive.gameObject.name + carIsActive._image.transform.localScale);

            carIsActive.isActive = false;
            listCarData.listCarData[carIsActive.id].isActive = false;
        }

        carIsActive = _carActiveTemp;

        ActiveCarImage(carID);

        // Ownership is stored on every activation, which is how buying and the random unlock
        // record a purchase.
        listCarData.listCarData[_carActiveTemp.id].isOwn = true;
        listCarData.listCarData[_carActiveTemp.id].isActive = true;

        SaveData();

        //Scale lại những car Active
        triangleSelect.transform.parent = _carActiveTemp.transform;
        triangleSelect.transform.position = _carActiveTemp.trianglePos.position;
        if (!ringPickedCar.activeInHierarchy)
        {
            ringPickedCar.SetActive(true);
        }

        ringPickedCar.transform.parent = _carActiveTemp.transform;
        ringPickedCar.transform.localPosition = Vector3.zero;
        ringPickedCar.transform.localEulerAngles = Vector3.zero;

        carIsActive._image.transform.localScale = Vector3.one * scaleCarPickedAmount;

        // Speed 0 makes ScrollSnapRect use its default speed.
        SetScrollPosAt(carID);

        if (SoundManager.instance)
        {
            SoundManager.instance.PlaySelectSound();
        }
    }

    public void ActiveCarImage(int carID)
    {
        // Also stores the id under the plain key CarId, apart from the JSON car list.
        PlayerPrefs.SetInt("CarId", carID);
    }

    public void RandomCarsInShop()
    {
        // The charge comes after the unlock succeeds; with every car owned RandomCars returns
        // false and nothing is taken.
        coinHave = PlayerPrefs.GetInt(StringClass.COIN_SAVE);
        if (priceRandom <= coinHave)
        {
            if (RandomCars())
            {
                SoundManager.instance.PlayBuyingSound();
                coinHave -= priceRandom;
                PlayerPrefs.SetInt(StringClass.COIN_SAVE, coinHave);
                if (goldText)
                {
                    goldText.text = coinHave.ToString();
                }
            }
        }
    }

    public bool RandomCars(Image rewardImage = null)
    {
        // Collects unowned indices; the int Random.Range excludes its upper bound, so unowned
        // {2,5,6} gives randomID 0..2 and randomID 1 picks car 5.
        List<int> l_carCanRandom = new List<int>();
        for (int i = 0; i < l_carShop.Count; i++)
        {
            if (!l_carShop[i].isOwn)
            {
                l_carCanRandom.Add(i);
            }
        }

        if (l_carCanRandom.Count == 0)
        {
            return false;
        }

        int randomID = Random.Range(0, l_carCanRandom.Count);
        if (rewardImage != null)
        {
            // Lets a caller show which car was won.
            rewardImage.sprite = carsSprite.carSprites[l_carCanRandom[randomID]];
        }
        ActiveCar(l_carCanRandom[randomID]);
        return true;
    }

    public int GetIDCarActive()
    {
        return carIsActive.id;
    }

    private void SetScrollPosAt(int index)
    {
        scrollSnap.SetPosAt(index, 0);
    }
}

/// <summary>
/// Top-level object for JsonUtility; its list holds one CarData per car in id order.
/// </summary>
class ListCarData
{
    public List<CarData> listCarData = new List<CarData>();
}

/// <summary>
/// Saved state of one car; id matches the cell's position in the shop.
/// </summary>
[Serializable]
class CarData
{
    public int id = 0;
    public bool isOwn = false;
    public bool isActive = false;
}
