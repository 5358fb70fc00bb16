/*
 * Drives one car entry in the shop UI. Its owned and active flags decide which of the buy button,
 * select button and lock image are visible. Buy and select requests go to ShopManager with this
 * entry as the argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarShop : MonoBehaviour
{
    public int id;

    /// <summary>
    /// Each setter refreshes the buttons at once, so setting both flags in a row refreshes twice.
    /// </summary>
    public bool isOwn
    {
        get => _isOwn;
        set
        {
            _isOwn = value; 
            ChangeButtonView();
        }
    }

    private bool _isOwn;

    public bool isActive
    {
        get => _isActive;
        set
        {
            _isActive = value;
           ChangeButtonView();

        }
    }

    private bool _isActive;

    public int price;

    public Image _image;

    public Image lockImage;

    public Text carPriceText;

    [SerializeField] private Button b_buy;

    [SerializeField] private Button b_select;
    
    
    public Transform trianglePos;

    public void BuyCar()
    {
       ShopManager.instance.BuyCar(this);
    }    
    

    public void SelectCar()
    {
        ShopManager.instance.SelectCar(this);
    }

    /// <summary>
    /// Setting isActive already reaches ActiveCarImage through ChangeButtonView, so the next line
    /// calls it a second time with the same id.
    /// </summary>
    public void ButtonActiveCar()
    {
        isActive = true;
        ShopManager.instance.ActiveCarImage(id);
    }

    /// <summary>
    /// Active outranks owned: an active car shows no buttons or lock and tells ShopManager to show
    /// its image. An owned car shows only select. Any other car shows the lock and buy.
    /// </summary>
    private void ChangeButtonView()
    {
        if (isActive)
        {
            b_buy.gameObject.SetActive(false);
            b_select.gameObject.SetActive(false);
            lockImage.gameObject.SetActive(false);
            ShopManager.instance.ActiveCarImage(id);
            return;
        }
        if (isOwn)
        {
            b_buy.gameObject.SetActive(false);
            b_select.gameObject.SetActive(true);
            lockImage.gameObject.SetActive(false);
            return;
        }

        
        lockImage.gameObject.SetActive(true);
        b_buy.gameObject.SetActive(true);
        b_select.gameObject.SetActive(false);

    }
}
