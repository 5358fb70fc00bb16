/*
 * Controls one reward slot: setting isRecieved shows the active sprite and icon, and GetReward
 * grants saved coins or a random car.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyReward : MonoBehaviour
{
    [SerializeField] private GameObject recievedIcon;
    [SerializeField] private Sprite spriteActiveReward;
    [SerializeField] private Image _image;
    public int rewardValue;
    bool _isRecieved = false;
    public bool randomCarDay = false;
    public bool isRecieved {
        get {
            return _isRecieved;
        }
        set {
            _isRecieved = value;
            // Every assignment swaps in the active sprite, whatever the value; only the icon's
            // visibility follows it.
            RewardHasRecieved();
        }
    }

    public void GetReward() {
        if (isRecieved) {
            if (!randomCarDay) PlayerPrefs.SetInt(StringClass.COIN_SAVE, PlayerPrefs.GetInt(StringClass.COIN_SAVE) + rewardValue);
            else ShopManager.instance.RandomCars(null);
        }
    }

    private void RewardHasRecieved() {
        _image.sprite = spriteActiveReward;
        recievedIcon.SetActive(isRecieved);
    }

}
