/*
 * Drives the car shop and the daily reward through the game's test host, then checks saved player
 * preferences, shop slot fields and which buttons are visible. Most tests seed preferences with
 * StartWith, which resets the engine, writes the coins, the reward date and an optional saved car
 * list, and only then starts, so the preferences are in place before the shop loads. Saved builds
 * the JSON car list the shop reads back, and Cars fills it for seven cars by index.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Slot numbers follow the one-based clone suffix, so Slot(k) holds car id k-1, as Slot(7).id
    /// being 6 and Slot(picked + 1) show.
    /// </summary>
    static CarShop Slot(int k) => Get<CarShop>("carShop(Clone)#" + k);
    static bool Shown(int k, string button) => Find("carShop(Clone)#" + k + "/" + button).activeSelf;
    static int Coins => PlayerPrefs.GetInt("coinSave");

    void StartWith(int coins, string carData = null, bool rewardDue = false)
    {
        Engine.Reset();
        PlayerPrefs.SetInt("coinSave", coins);
        // Yesterday's date makes a reward claimable, as the 60 + 50 - 100 = 10 checks show;
        // today's date keeps surprise coins out of the balance checks.
        PlayerPrefs.SetString("dailyReward", DateTime.Today.AddDays(rewardDue ? -1 : 0).ToString());
        // With carData null the key is left unset after Reset, which is the first-launch case the
        // first test checks.
        if (carData != null) PlayerPrefs.SetString("CarData", carData);
        Start();
    }

    /// <summary>
    /// Bools are lowered because C# prints them as "True". For example, (3, true, false) becomes
    /// {"id":3,"isOwn":true,"isActive":false}.
    /// </summary>
    static string Saved(params (int id, bool own, bool active)[] cars) =>
        "{\"listCarData\":[" + string.Join(",", cars.Select(c =>
            $"{{\"id\":{c.id},\"isOwn\":{c.own.ToString().ToLower()},\"isActive\":{c.active.ToString().ToLower()}}}")) + "]}";

    /// <summary>
    /// Calls state twice per index. Cars(i =&gt; (i == 0, i == 0)) gives seven cars with only id 0
    /// owned and active.
    /// </summary>
    static (int, bool, bool)[] Cars(Func<int, (bool own, bool active)> state) =>
        Enumerable.Range(0, 7).Select(i => (i, state(i).own, state(i).active)).ToArray();

    [Fact]
    public void ShopListsEveryCarAndTheFirstLaunchOwnsAndPicksTheFirst()
    {
        StartWith(0);
        Assert.Equal(new[] { "0", "100", "200", "300", "400", "800", "1000" },
            Enumerable.Range(1, 7).Select(k => TextOf("carShop(Clone)#" + k + "/Price")));
        // The owned, active first car shows no Buy, Select or Lock button.
        Assert.False(Shown(1, "Buy") || Shown(1, "Select") || Shown(1, "Lock"));
        Assert.True(Shown(2, "Buy") && Shown(2, "Lock"));
        Assert.Equal(0, PlayerPrefs.GetInt("CarId"));
        // A restart plus one frame reloads from preferences, proving the first-launch list was
        // saved.
        Host.Scenes.Start();
        Engine.Step();
        Assert.True(Slot(1).isActive && Slot(1).isOwn);
        Assert.False(Slot(2).isOwn);
    }

    [Fact]
    public void SavedListIsReadBackByPosition()
    {
        // Ids 0 and 3 are owned and 3 is active, so slot 4 is active, slot 1 offers Select and the
        // Triangle marker sits on slot 4.
        StartWith(0, Saved(Cars(i => (i == 0 || i == 3, i == 3))));
        Assert.True(Slot(4).isActive);
        Assert.True(Shown(1, "Select"));
        Assert.Equal(Find("carShop(Clone)#4").transform, Find("Triangle").transform.parent);
        // Only five entries are saved, and the missing cars come back unowned with their ids and
        // are written back.
        StartWith(0, Saved(Cars(i => (i == 0 || i == 3, i == 3)).Take(5).ToArray()));
        Assert.True(Slot(4).isActive);
        Assert.False(Slot(7).isOwn || Slot(7).isActive);
        Assert.Equal(6, Slot(7).id);
        Assert.Contains("\"id\":6", PlayerPrefs.GetString("CarData"));
    }

    [Fact]
    public void PriceIsLookedUpBySpriteNamePrefix()
    {
        Engine.Reset();
        PlayerPrefs.SetString("dailyReward", DateTime.Today.ToString());
        PlayerPrefs.SetInt("TutorialLoaded", 1);
        Host.Scenes.Start();
        var cars = UnityEngine.Object.FindObjectOfType<ShopManager>().carsSprite;
        // The sprite name only starts with "car2", so the 100 price is expected from the prefix.
        cars.carSprites[1] = new Sprite("car2_gold");
        Engine.Step();
        Assert.Equal(100, Slot(2).price);
    }

    [Fact]
    public void BuyingTakesThePriceWhenThereAreEnoughCoins()
    {
        StartWith(150);
        // Slot 3 costs 200, so with 150 coins nothing changes; slot 2 then costs 100, leaving 50.
        Run("click carShop(Clone)#3/Buy");
        Assert.Equal(150, Coins);
        Assert.False(Slot(3).isOwn);
        Run("click carShop(Clone)#2/Buy");
        Assert.Equal(50, Coins);
        Assert.Equal("50", TextOf("Gold"));
        Assert.True(Slot(2).isOwn && Slot(2).isActive);
        Assert.False(Slot(1).isActive);
        Assert.Equal(1, PlayerPrefs.GetInt("CarId"));
        Assert.NotNull(Find("carShop(Clone)#2/buySmoke(Clone)"));
        // 60 coins are short of 100 until the reward adds 50, so 110 - 100 = 10.
        StartWith(60, Saved(Cars(i => (i == 0, i == 0))), rewardDue: true);
        Run("click GetRewardButton", "click carShop(Clone)#2/Buy");
        Assert.Equal(10, Coins);
    }

    [Fact]
    public void SelectingAnOwnedCarPicksItAndSlidesTheListUntilADrag()
    {
        StartWith(1000);
        Run("click carShop(Clone)#7/Buy", "wait 0.3");
        float x = Find("ShopContent").GetComponent<RectTransform>().anchoredPosition.x;
        // Only bounds the slide toward car 7 as moved left but not past -2188.
        Assert.InRange(x, -2188 + 1, -300);
        // A drag stops the slide, so the position holds.
        Run("drag ShopScroll", "wait 1");
        Assert.Equal(x, Find("ShopContent").GetComponent<RectTransform>().anchoredPosition.x);
        Run("click carShop(Clone)#1/Select", "wait 2");
        Assert.Equal(0, PlayerPrefs.GetInt("CarId"));
        Assert.Equal(20, Find("ShopContent").GetComponent<RectTransform>().anchoredPosition.x, 1);
        Assert.Equal(Find("carShop(Clone)#1").transform, Find("Triangle").transform.parent);
        Assert.Equal(Find("carShop(Clone)#1").transform, Find("Ring").transform.parent);
        // The selected car's image is scaled to 1.25 and the others return to 1.
        Assert.Equal(1.25f, Slot(1)._image.transform.localScale.x, 3);
        Assert.Equal(1, Slot(7)._image.transform.localScale.x, 3);
        Assert.True(Shown(7, "Select"));
        // A second selection that interrupts a running slide still ends at x 20.
        Run("click carShop(Clone)#7/Select", "wait 0.1", "click carShop(Clone)#1/Select", "wait 2");
        Assert.Equal(20, Find("ShopContent").GetComponent<RectTransform>().anchoredPosition.x, 1);
    }

    [Fact]
    public void RandomButtonGivesAnUnownedCarForOneHundredCoins()
    {
        StartWith(120);
        Run("click RandomButton");
        Assert.Equal(20, Coins);
        int picked = PlayerPrefs.GetInt("CarId");
        // Car 0 is already owned, so the random pick is never id 0; 120 - 100 leaves 20.
        Assert.NotEqual(0, picked);
        Assert.True(Slot(picked + 1).isOwn && Slot(picked + 1).isActive);
        Engine.Reset();
        // With every car owned the random button charges nothing.
        StartWith(500, Saved(Cars(i => (true, i == 0))));
        Run("click RandomButton");
        Assert.Equal(500, Coins);
        StartWith(60, Saved(Cars(i => (i == 0, i == 0))), rewardDue: true);
        Run("click GetRewardButton", "click RandomButton");
        Assert.Equal(10, Coins);
    }

    [Fact]
    public void ThePickedCarIsTheOneDrivenInTheMainScene()
    {
        StartWith(0);
        PlayerPrefs.SetInt("CarId", 5);
        Run("scene Main", "wait 0.1");
        // CarId 5 drives sprite "car6", that is, id plus one.
        Assert.Equal("car6", Get<SpriteRenderer>("Car").sprite.name);
        Assert.NotNull(Find("Car/sixCarEfx(Clone)"));
        PlayerPrefs.SetInt("CarId", 0);
        Run("scene Main", "wait 0.1");
        Assert.Equal("car1", Get<SpriteRenderer>("Car").sprite.name);
        Assert.NotNull(Find("Car/firstCarEfx(Clone)"));
    }

    [Fact]
    public void DailyRewardIsClaimedOncePerDay()
    {
        Start();
        Assert.True(Find("RewardPanel").activeSelf);
        Run("click GetRewardButton", "wait 0.3");
        Assert.Equal(50, Coins);
        Assert.Equal("50", TextOf("Gold"));
        Assert.True(Find("Day1/Received").activeSelf);
        Assert.False(Find("RewardPanel").activeSelf);
        // A same-day restart keeps the panel hidden, the button disabled and Day1 marked.
        Host.Scenes.Start();
        Engine.Step();
        Assert.False(Find("RewardPanel").activeSelf);
        Assert.False(Get<Button>("GetRewardButton").interactable);
        Assert.True(Find("Day1/Received").activeSelf);
    }

    [Fact]
    public void FifthDayGivesACarAndTheCycleStartsOver()
    {
        Engine.Reset();
        PlayerPrefs.SetString("dailyReward", DateTime.Today.AddDays(-1).ToString());
        // Day 4 stored makes the next claim the fifth day, which gives a car instead of coins; the
        // claim after that wraps to day 1 and 50 coins.
        PlayerPrefs.SetInt("rewardDay", 4);
        Start();
        Run("click GetRewardButton");
        Assert.Equal(0, Coins);
        Assert.NotEqual(0, PlayerPrefs.GetInt("CarId"));
        Assert.Equal(5, PlayerPrefs.GetInt("rewardDay"));
        PlayerPrefs.SetString("dailyReward", DateTime.Today.AddDays(-1).ToString());
        Host.Scenes.Start();
        Engine.Step();
        Assert.False(Find("Day1/Received").activeSelf);
        Run("click GetRewardButton");
        Assert.Equal(50, Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("rewardDay"));
    }
}
