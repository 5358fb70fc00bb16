/*
 * Shared tag names and PlayerPrefs keys, kept in one place so scripts agree on the exact strings.
 */
using UnityEngine;

public class StringClass
{
    public const string END_SECTION = "endSection";
    //Dùng cho wall va chạm vật cản
    public const string WALL = "wall";
    public const string CURVEWALL = "curvewall";
    public const string PLAYER = "Player";
    public const string BEGIN_SECTION = "beginSection";
    /// <summary>
    /// Holds the coin balance that ShopManager reads before each purchase.
    /// </summary>
    public const string COIN_SAVE = "coinSave";
    public const string COIN = "coin";

    public const string DAILY_REWARD = "dailyReward";
    public const string DAILY_REWARD_DAY = "rewardDay";
    
    public const string CAR_DATA = "CarData";
    
    public const string HIGH_SCORE = "highScore";
    /// <summary>
    /// 0 or a missing key means sound on; Mute writes 1.
    /// </summary>
    public const string MUTED_GAME = "mutedGame";
    public const string LEVEL_STARS = "levelStars_";
    public const string STAR = "star";
    /// <summary>
    /// A prefix: SoundManager appends the level number, as in hasDownload_4.
    /// </summary>
    public const string HAS_DOWNLOAD = "hasDownload_";
}
