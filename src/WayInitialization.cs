/*
 * Builds the level's track at startup from a comma-separated token file, laying straights, curves,
 * loops, speed-up runs, stars and a finish line end to end and placing a coin wherever a beat of
 * the level's music falls. All builders share three cursors: currentPos and direction give the end
 * point and heading of the track so far, and musicDist the travel distance at which the next piece
 * starts. Coins consume the beat list through coinIndex; once every beat has one, the lap is
 * closed with a finish line and either repeated or ended.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class WayInitialization : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static WayInitialization instance;

    public LevelDataScriptable levelData;
    public int levelOverride = 0;
    public GameObject holdPrefab, releasePrefab;

    #region Consts
    /// <summary>
    /// wayLenght is the length of a straight in both world and music distance; curveSize is the
    /// offset a curve adds along its entry and exit headings, while curvePerimeter is the music
    /// distance one curve counts for, so a double curve adds 7.85 and a triple curve 11.775.
    /// </summary>
    const float straightSize = 6, curveSize = 5.4079995f, curvePerimeter = 3.925f, wayLenght = 6;
    #endregion

    Vector3 holdTextPosition = new Vector3(0, 2.33f, -1);
    #region way datas
    /// <summary>
    /// direction is the unit heading of the track end and currentPos its world position; musicDist
    /// is the distance along the track, in the same units as timeline × PlayerMovement.speed, at
    /// which the next piece starts.
    /// </summary>
    Vector2 direction = Vector2.up, currentPos;
    float musicDist = 0;
    /// <summary>
    /// coinIndex is the next unused entry of timeLines; levelRepeatCount counts the laps still to
    /// lay and starsOnLevel the stars still allowed, reset from levelRepeat and starsDefault for a
    /// fresh level.
    /// </summary>
    int coinIndex = 0, levelRepeatCount = 1, levelRepeat = 1, starsDefault = 3, starsOnLevel = 3;
    List<MusicTimeLine> timeLines = new List<MusicTimeLine>();
    int level = 1;
    #endregion

    bool isCurve = true, firstCurve = true;
    WayPrefabsSO wayPrefabs;
    MusicDataSO musicData;
    string[] waysData;
    [SerializeField] GameObject go_containWays;
    Transform parentGo;
    LevelWays levelWays;

    [SerializeField] CarView _carView;
    [SerializeField] List<GameObject> l_transferSection = new List<GameObject>();

    #region ContinueWay
    private void Awake()
    {
        instance = this;
    }
    private void Start()
    {
        // When TutorialManager has an instance, no song is played, no track is built and the car
        // gets no way root.
        if (TutorialManager.instance)
            return;

        level = UserData.CurrentLevel;

        // A positive levelOverride replaces the saved level, e.g. 4 builds level 4 whatever
        // UserData holds.
        if (levelOverride > 0)
            level = levelOverride;

        SoundManager.instance.PlaySongAtLevel(level);

        ArrangeAtLevel(level);

        // These steps need parentGo, which ArrangeAtLevel creates, and SetStarsOnPowerBar runs
        // after the star distances have been stored in LevelWays.
        _carView.GetComponent<PlayerMovement>().waysContain = parentGo;
        go_containWays = parentGo.gameObject;

        GameManager.instance.SetStarsOnPowerBar(go_containWays.transform);
    }

    void ArrangeAtLevel(int level, bool continueLevel = false)
    {
        #region GetData
        musicData = Resources.Load<MusicDataSO>("MusicData");

        wayPrefabs = Resources.Load<WayPrefabsSO>("WayPrefabs");

        // A fresh level starts heading up at (0, 5.853) with 12.083 of music distance;
        // continueLevel keeps the cursors, lap count and star count of the previous build.
        // coinIndex is not reset here.
        if (!continueLevel)
        {
            direction = Vector2.up;
            musicDist = 12.083f;
            currentPos = new Vector2(0, 5.853f);
            levelRepeatCount = levelRepeat;
            starsOnLevel = starsDefault;
        }

        // level is 1-based while musicDatas is 0-based, so level 1 reads entry 0.
        timeLines = musicData.musicDatas[level - 1].musicTimeLines;

        string text = (Resources.Load("WayData/level" + level) as TextAsset).text;

        // Every piece of the level is parented to this new root, tagged level.
        parentGo = new GameObject().transform;
        parentGo.name = "level" + level;
        parentGo.tag = "level";

        levelWays = parentGo.gameObject.AddComponent<LevelWays>();
        levelWays.starsPos = new float[starsDefault];

        // totalTimeLine takes the last beat's time, so timeLines needs at least one entry.
        levelWays.totalTimeLine = timeLines[timeLines.Count - 1].timeline;
        #endregion

        #region GetWay
        // Spaces and line breaks are dropped before splitting, so a text of line, left, star over
        // two lines yields the three tokens; an empty token, as from a trailing comma, matches no
        // case and lays nothing.
        text = text.Replace(" ", "");
        text = text.Replace("\r", "").Replace("\n", "");
        waysData = text.Split(',');

        if (waysData.Length == 0)
            return;

        ContinueCreateWays(level);
        #endregion
    }

    void ContinueCreateWays(int level)
    {
        // Each token is matched against every case in turn; unknown tokens lay nothing but still
        // reach the end-of-data and finish checks below.
        for (int i = 0; i < waysData.Length; i++)

        {
            if (coinIndex >= timeLines.Count)
                break;

            // Curves lay no coins and only add their music distance, so beats falling inside a
            // curve are passed over when the next coin-laying piece runs.
            if (waysData[i] == "line")
                CreateStraightAndCoin(level, parentGo);

            if (waysData[i] == "left")
            {
                // The heading before the turn is kept for the drift point; this single curve
                // carries the drift point and both tutorial prompts, and its arc counts as
                // curvePerimeter of music distance.
                var vecCome = direction;
                CreateCurve(Vector2.left, parentGo, true, vecCome, true, true);
                musicDist += curvePerimeter;
            }


            if (waysData[i] == "right")
            {
                var vecCome = direction;
                CreateCurve(Vector2.right, parentGo, true, vecCome, true, true);
                musicDist += curvePerimeter;
            }

            if (waysData[i] == "lOpsitive")
            {
                // Two same-side curves reverse the heading, e.g. up becomes down after two left
                // turns; the first shows the hold prompt, the second carries the drift point with
                // the original heading and the release prompt, and both arcs add 2 × 3.925 = 7.85.
                var vecCome = direction;
                CreateCurve(Vector2.left, parentGo, false, default(Vector2), true);
                CreateCurve(Vector2.left, parentGo, true, vecCome, false, true);
                musicDist += 7.85f;
            }

            if (waysData[i] == "rOpsitive")
            {
                var vecCome = direction;
                CreateCurve(Vector2.right, parentGo, false, default(Vector2), true);
                CreateCurve(Vector2.right, parentGo, true, vecCome, false, true);
                musicDist += 7.85f;
            }

            if (waysData[i] == "rCircle")
            {
                var vecCome = direction;
                // Three left quarter turns give a net right turn: up → left → down → right. The
                // straights on either side add their own distance, so only the three curves are
                // added, before the straight after the loop lays its coins.
                Transform first = CreateStraightAndCoin(level, parentGo);
                CreateCurve(Vector2.left, parentGo, false, default(Vector2), true);
                CreateCurve(Vector2.left, parentGo);
                Transform drift = CreateCurve(Vector2.left, parentGo, true, vecCome, false, true);
                musicDist += 11.775f;
                Transform end = CreateStraightAndCoin(level, parentGo);

                #region Init circle way
                // The CircleWay sits on the drift curve and links the straights before and after
                // the loop with its drift point.
                CircleWay circleWay = drift.gameObject.AddComponent<CircleWay>();
                circleWay.firstWay = first.gameObject;
                circleWay.endWay = end.gameObject;
                circleWay.driftPoint = drift.GetComponentInChildren<DriftPoint>();
                #endregion
            }

            if (waysData[i] == "lCircle")
            {
                // Mirror of rCircle: three right turns make a net left turn, e.g. up → right →
                // down → left.
                var vecCome = direction;
                Transform first = CreateStraightAndCoin(level, parentGo);
                CreateCurve(Vector2.right, parentGo, false, default(Vector2), true);
                CreateCurve(Vector2.right, parentGo);
                Transform drift = CreateCurve(Vector2.right, parentGo, true, vecCome, false, true);
                musicDist += 11.775f;
                Transform end = CreateStraightAndCoin(level, parentGo);

                #region Init circle way
                CircleWay circleWay = drift.gameObject.AddComponent<CircleWay>();
                circleWay.firstWay = first.gameObject;
                circleWay.endWay = end.gameObject;
                circleWay.driftPoint = drift.GetComponentInChildren<DriftPoint>();
                #endregion
            }


            // Star tokens beyond starsDefault are ignored. The star sits at the current track end
            // and its music distance goes into starsPos in order: with 3 stars the first fills
            // index 0, the second 1, the third 2.
            if (waysData[i] == "star" && starsOnLevel > 0)
            {
                GameObject star = Instantiate(wayPrefabs.star, parentGo);

                Vector3 starPos = currentPos;
                starPos.z = -1;
                star.transform.position = starPos;

                levelWays.starsPos[starsDefault - starsOnLevel] = musicDist;
                starsOnLevel--;
            }

            if (waysData[i] == "speedup")
                CreateSpeedUpWay(parentGo, level);

            Debug.Log(levelRepeatCount + " " + coinIndex + " " + timeLines.Count);

            // After the last token, one coin straight is added per beat still without a coin; the
            // count is fixed before the loop, so when a straight places several coins the later
            // straights stay empty.
            if (i == waysData.Length - 1 && coinIndex < timeLines.Count)
            {
				
                int coinOverNum = timeLines.Count - coinIndex;
                for (int j = 0; j < coinOverNum; j++)
                {
                    CreateStraightAndCoin(level, parentGo);
                }

            }
				

            // Once every beat has a coin, a straight and the finish line close the lap.
            if (coinIndex >= timeLines.Count)
            {
                CreateStraight(parentGo);
                CreateFinishLine(parentGo);

                // 6.083 plus the 6 of the coin straight laid for the next lap gives 12.083, the
                // same starting music distance as a fresh level.
                musicDist = 6.083f;
				
				Debug.Log ("Create Finish Line");

                if (levelRepeatCount > 1)
                {
                    coinIndex = 0;
                    // i = -1 becomes 0 after the loop increment, so the next lap reads the tokens
                    // from the first one again, continuing from the current position and heading.
                    i = -1;
                    levelRepeatCount -= 1;
                    CreateStraightAndCoin (level, parentGo);
					
                    Debug.Log (direction);
                }
                else
                {
                    // The last lap ends with two more straights past the finish line, which add no
                    // music distance.
                    CreateStraight(parentGo);
                    CreateStraight(parentGo);
                    return;
                }
            }
        }

    }

    /// <summary>
    /// coinPos is taken before CreateStraight moves currentPos, so coin offsets are measured from
    /// the start of the straight; coins are placed before musicDist grows, because
    /// CreateCoinIncordingMusic compares beats with the distance at that start.
    /// </summary>
    Transform CreateStraightAndCoin(int level, Transform parent)
    {
        var coinPos = currentPos;

        var trans = CreateStraight(parent);
        CreateCoinIncordingMusic(musicData.musicDatas[level - 1].musicTimeLines, direction, coinPos, wayLenght, trans, 1);
        musicDist += wayLenght;

        return trans;
    }

    /// <summary>
    /// Centres a straight 3 ahead of currentPos and moves currentPos 6 ahead: from (0, 5.853)
    /// heading up, the piece sits at (0, 8.853) and the end moves to (0, 11.853). musicCoinMark is
    /// the music distance at its middle, taken before any caller adds wayLenght; musicDist itself
    /// is left to the caller.
    /// </summary>
    Transform CreateStraight(Transform parent)
    {
        Vector2 wayPos = currentPos + direction * wayLenght / 2;

        var parentTrans = Instantiate(wayPrefabs.straight, parent);
        parentTrans.transform.position = wayPos;
        // Horizontal headings turn the piece a quarter turn; vertical ones keep the prefab's
        // rotation.
        if (direction == Vector2.left || direction == Vector2.right)
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, 90);

        currentPos = wayPos + direction * wayLenght / 2;

        parentTrans.GetComponent<Way>().musicCoinMark = musicDist + wayLenght / 2;

        return parentTrans.transform;
    }

    /// <summary>
    /// Places a quarter-turn piece and turns direction toward vec; any vec other than Vector2.left
    /// turns right. From (0, 0) heading up, a left turn centres at (0, 2.704) and ends at (-2.704,
    /// 2.704). musicDist is left to the caller, and the prompts appear only for level 3 or lower,
    /// read from the level field set in Start.
    /// </summary>
    Transform CreateCurve(Vector2 vec, Transform parent, bool initDrift = false, Vector2 vecCome = default(Vector2), bool holdTextTutor = false, bool releaseTextTutor = false)
    {
        #region create hold text tutor
        if (holdTextTutor)
        {
            if (level <= 3)
            {
                // The hold prompt marks the curve's entry point; on horizontal headings LookAt
                // turns it using the heading as its up vector.
                GameObject holdInstance = Instantiate(holdPrefab);

                Vector3 wayHoldPos = currentPos;
                wayHoldPos.z = -1;
                holdInstance.transform.position = wayHoldPos;

                if (direction != Vector2.down && direction != Vector2.up)
                    holdInstance.transform.LookAt(currentPos, direction);
            }
        }
        #endregion

        Vector2 wayPos = currentPos + direction * curveSize / 2;

        var parentTrans = Instantiate(wayPrefabs.curve, parent);
        parentTrans.transform.position = wayPos;

        #region Direction angle

        // Each case sets the piece's z rotation from the entry heading, then updates direction;
        // e.g. a left turn while heading right uses 270 and leaves the track heading up.
        if (vec == Vector2.left)
        {
            if (direction == Vector2.up)
            {
                parentTrans.transform.localEulerAngles = new Vector3(0, 0, 0);
                direction = Vector2.left;
            }
            else if (direction == Vector2.right)
            {
                parentTrans.transform.localEulerAngles = new Vector3(0, 0, 270);
                direction = Vector2.up;
            }
            else if (direction == Vector2.down)
            {
                parentTrans.transform.localEulerAngles = new Vector3(0, 0, 180);
                direction = Vector2.right;
            }
            else if (direction == Vector2.left)
            {
                parentTrans.transform.localEulerAngles = new Vector3(0, 0, 90);
                direction = Vector2.down;
            }
        }
        else if (direction == Vector2.up)
        {
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, 90);
            direction = Vector2.right;
        }
        else if (direction == Vector2.right)
        {
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, 0);
            direction = Vector2.down;
        }
        else if (direction == Vector2.down)
        {
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, 270);
            direction = Vector2.left;
        }
        else if (direction == Vector2.left)
        {
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, 180);
            direction = Vector2.up;
        }



        #endregion
        #region Create init drift point
        if (initDrift)
        {
            GameObject driftPoint = Instantiate(wayPrefabs.drift, parentTrans.transform);
            // The drift point sits at the curve prefab's driftPos marker and records the heading
            // before and after the turn; left turns are counter-clockwise and every other turn
            // clockwise.
            driftPoint.transform.position = parentTrans.GetComponent<Curve>().driftPos.position;

            var driftP = driftPoint.GetComponent<DriftPoint>();

            driftP.directionCome = vecCome;
            driftP.direction = direction;

            if (vec == Vector2.left)
                driftP.clockwise = false;
            else
                driftP.clockwise = true;
        }
        #endregion

        // Uses the updated direction, so the end point lies along the exit heading.
        currentPos = wayPos + direction * curveSize / 2;

        #region create release text tutor
        if (releaseTextTutor)
        {
            if (level <= 3)
            {
                // The release prompt marks the curve's exit point.
                GameObject releaseInstance = Instantiate(releasePrefab);

                Vector3 wayReleasePos = currentPos;
                wayReleasePos.z = -1;
                releaseInstance.transform.position = wayReleasePos;

                if (direction != Vector2.down && direction != Vector2.up)
                    releaseInstance.transform.LookAt(currentPos, direction);
            }
        }
        #endregion

        return parentTrans.transform;
    }

    /// <summary>
    /// Lays the finish piece like a 6-long straight, with a rotation for each heading, and adds no
    /// coins or music distance.
    /// </summary>
    void CreateFinishLine(Transform parent)
    {
        Vector2 wayPos = currentPos + direction * wayLenght / 2;

        var parentTrans = Instantiate(wayPrefabs.finishLine, parent);
        parentTrans.transform.position = wayPos;
        if (direction == Vector2.up)
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, 0);
        else if (direction == Vector2.right)
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, -90);
        else if (direction == Vector2.down)
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, 180);
        else if (direction == Vector2.left)
            parentTrans.transform.localEulerAngles = new Vector3(0, 0, 90);

        currentPos = wayPos + direction * wayLenght / 2;
    }

    /// <summary>
    /// Lays wayPrefabs.speedUpWaysNumber straights with two arrows each. Every piece but the last
    /// counts as a third of its length in music distance and spreads its beats three times as far,
    /// e.g. 3 pieces advance the track 18 but musicDist only 2 + 2 + 6 = 10.
    /// </summary>
    void CreateSpeedUpWay(Transform parent, int level)
    {
        int loopNum = wayPrefabs.speedUpWaysNumber;

        for (int i = 0; i < loopNum; i++)
        {
            var vecDirec = direction;
            var vecPos = currentPos;

            currentPos += direction * wayLenght / 2;

            var parentTrans = Instantiate(wayPrefabs.straight, parent);
            if (direction == Vector2.left || direction == Vector2.right)
            {
                // On horizontal headings the piece is rotated, so the arrow offset is swapped to
                // lie along the track in its local space; the two arrows sit a quarter length
                // ahead of and behind its centre.
                vecDirec = new Vector2(direction.y, direction.x);
                parentTrans.transform.eulerAngles = new Vector3(0, 0, 90);
            }
            parentTrans.transform.position = currentPos;

            currentPos += direction * wayLenght / 2;

            GameObject arrow1 = Instantiate(wayPrefabs.arrow, parentTrans.transform);
            GameObject arrow2 = Instantiate(wayPrefabs.arrow, parentTrans.transform);
            arrow1.transform.localPosition = (Vector3)(vecDirec * wayLenght / 4) + new Vector3(0, 0, -0.1f);
            arrow2.transform.localPosition = (Vector3)(-vecDirec * wayLenght / 4) + new Vector3(0, 0, -0.1f);

            // Arrows get world rotations that match the heading.
            if (direction == Vector2.up)
            {
                arrow1.transform.eulerAngles = new Vector3(0, 0, 0);
                arrow2.transform.eulerAngles = new Vector3(0, 0, 0);
            }
            else if (direction == Vector2.right)
            {
                arrow1.transform.eulerAngles = new Vector3(0, 0, -90);
                arrow2.transform.eulerAngles = new Vector3(0, 0, -90);
            }
            else if (direction == Vector2.down)
            {
                arrow1.transform.eulerAngles = new Vector3(0, 0, 180);
                arrow2.transform.eulerAngles = new Vector3(0, 0, 180);
            }
            else if (direction == Vector2.left)
            {
                arrow1.transform.eulerAngles = new Vector3(0, 0, 90);
                arrow2.transform.eulerAngles = new Vector3(0, 0, 90);
            }

            // The first piece gets a trigger tagged END_SECTION and the last one a trigger tagged
            // BEGIN_SECTION; with a single piece both colliders land on it and the later tag,
            // BEGIN_SECTION, is the one kept.
            if (i == 0)
            {
                var bcBeginCol = parentTrans.AddComponent<BoxCollider2D>();
                bcBeginCol.isTrigger = true;
                bcBeginCol.size = new Vector2(bcBeginCol.size.x, wayLenght);
                parentTrans.tag = StringClass.END_SECTION;
            }
            if (i == loopNum - 1)
            {
                var bcEndCol = parentTrans.AddComponent<BoxCollider2D>();
                bcEndCol.isTrigger = true;
                bcEndCol.size = new Vector2(bcEndCol.size.x, wayLenght);
                parentTrans.tag = StringClass.BEGIN_SECTION;
            }

            float wayLenghtCompare;
            float speedMult;
            if (i != loopNum - 1)
            {
                wayLenghtCompare = wayLenght / 3;
                speedMult = 3;
            }
            else
            {
                speedMult = 1;
                wayLenghtCompare = wayLenght;
            }

            // vecPos is the piece's start, captured before currentPos moved.
            CreateCoinIncordingMusic(musicData.musicDatas[level - 1].musicTimeLines, direction, vecPos, wayLenghtCompare, parentTrans.transform, speedMult);
            musicDist += wayLenghtCompare;
        }
    }

    /// <summary>
    /// Walks timeLines from coinIndex, turning each beat into a distance of timeline ×
    /// PlayerMovement.speed. A beat strictly between musicDist and musicDist + lenghtCompare gets a
    /// coin at startPos plus its offset scaled by speedMulti, e.g. a beat 1 past musicDist with
    /// speedMulti 3 lands 3 along the piece. A beat at or before musicDist is passed over with no
    /// coin; the first beat at or past the end stops the walk unconsumed, so the next piece picks
    /// it up.
    /// </summary>
    void CreateCoinIncordingMusic(List<MusicTimeLine> timeLines, Vector2 direct, Vector2 startPos, float lenghtCompare, Transform coinParent, float speedMulti, bool activeCoin = true)
    {
        var wayPos = startPos;
        while (true)
        {
            #region bug check
            if (coinIndex >= timeLines.Count)
                break;
            #endregion

            float currentLine = timeLines[coinIndex].timeline * PlayerMovement.speed;
            float currentLength = musicDist;

            if (currentLength < currentLine && currentLine < currentLength + lenghtCompare)
            {
                var dist = currentLine - currentLength;

                wayPos = startPos + direct * dist * speedMulti;

                GameObject coin = Instantiate(wayPrefabs.coin, coinParent);
                coin.transform.position = wayPos;
                Vector3 pos = coin.transform.position;
                // Coins sit at z = -2, in front of the stars and prompts at -1.
                pos.z = -2;
                coin.transform.position = pos;
                coin.GetComponent<BoxCollider2D>().enabled = activeCoin;
                coin.GetComponent<Coin>().timeLine = timeLines[coinIndex].timeline;
            }
            else if (currentLength + lenghtCompare <= currentLine)
            {
                break;
            }

            coinIndex++;
        }
    }

    #endregion
    /// <summary>
    /// Returns starsDefault, the size of starsPos, whatever number of star tokens were laid.
    /// </summary>
    public int GetStarsNumber()
    {
        return starsDefault;
    }
}
