/*
 * Runs a five-day daily reward cycle saved in PlayerPrefs as a day index and the date of the last
 * claim. On start it gathers the MyReward children and marks the ones claimed in the current
 * cycle. It opens the panel if the last claim was before today, and otherwise disables the claim
 * button. Claiming saves today's date, grants the current day's reward, advances the index and
 * closes the panel after 0.2 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardManager : MonoBehaviour
{
    private int dayReward;

    [SerializeField] private GameObject rewardPanel;

    [SerializeField] private Transform rewardContain;
    
    [SerializeField] private MyReward[] rewards;

    [SerializeField] private UnityEngine.UI.Button buttonGetReward;

    // Start is called before the first frame update
    private void Start()
    {
        var length = rewardContain.childCount;
        rewards = new MyReward[length];
        for (int i = 0; i < length; i++)
        {
            rewards[i] = rewardContain.GetChild(i).GetComponent<MyReward>();
        }

        var dayReward = PlayerPrefs.GetInt(StringClass.DAILY_REWARD_DAY);

         // A stored 5 means the whole cycle was claimed, so it wraps to 0 and no reward shows as
         // received.
         if (dayReward== 5)
        {
            dayReward = 0;
            
        }
        
        for (int i = 0; i < dayReward; i++)
        {
            rewards[i].isRecieved = true;
        }
        
        var lastDailyRward =  PlayerPrefs.GetString(StringClass.DAILY_REWARD);

        var newDay = default(DateTime);

        // With no saved date, newDay stays DateTime.MinValue, which is before today, so the panel
        // opens on the first run.
        if (lastDailyRward != "")
        {
            newDay = DateTime.Parse(lastDailyRward);
        }
        

        if (DateTime.Compare(newDay, DateTime.Today) < 0)
        {
            rewardPanel.SetActive(true);
        }
        else
        {
            buttonGetReward.interactable = false;
        }
    }

    public void GetReward()
    {
        PlayerPrefs.SetString(StringClass.DAILY_REWARD, DateTime.Today.ToString());
        var dayReward = PlayerPrefs.GetInt(StringClass.DAILY_REWARD_DAY);

        if (dayReward == 5)
        {
            dayReward = 0;
        }
        rewards[dayReward].isRecieved = true;
        rewards[dayReward].GetReward();
        buttonGetReward.interactable = false;
        // Saves the next index; claiming index 4 saves 5, which Start and GetReward both read as 0
        // next time.
        PlayerPrefs.SetInt(StringClass.DAILY_REWARD_DAY,dayReward+1);
        StartCoroutine(delayTurnOffPanel(0.2f));
        // Shows the coin total read back from PlayerPrefs after the reward is granted.
        var coin = PlayerPrefs.GetInt(StringClass.COIN_SAVE);
        ShopManager.instance.goldText.text = coin.ToString();
    }
    
    IEnumerator delayTurnOffPanel(float time)
    {
        yield return new WaitForSeconds(time);
        rewardPanel.SetActive(false);
    }
    
}
