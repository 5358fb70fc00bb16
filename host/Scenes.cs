// The Menu, Main and Tutorial scenes, built in code with the objects, field values and button
// listeners that the scene files would hold.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class Scenes
    {
        static Prefabs p;

        public static readonly string[] SongNames = { "Sunrise", "Highway", "Neon", "Horizon" };
        static readonly string[] Authors = { "Aster Vale", "Mira Quinn", "Tomo Reyes", "Lena Hart" };

        /// <summary>A fresh engine with the scenes and assets registered, in the given first scene.</summary>
        public static void Start(string first = "Menu")
        {
            Engine.Reset();
            p = Prefabs.Create();
            Engine.RegisterScene("Menu", BuildMenu);
            Engine.RegisterScene("Main", BuildMain);
            Engine.RegisterScene("Tutorial", BuildTutorial);
            Obj("FPS").AddComponent<FPSDisplay>();
            var reporter = Obj("Reporter");
            reporter.AddComponent<Reporter>();
            reporter.AddComponent<ReporterGUI>();
            Engine.LoadScene(first);
        }

        static string SongServer =>
            (Environment.GetEnvironmentVariable("SONG_SERVER") is string s && s != "" ? s : "http://127.0.0.1:8765").TrimEnd('/');

        static GameObject Common()
        {
            var camera = Obj("Main Camera");
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            Obj("EventSystem").AddComponent<EventSystem>();
            return camera;
        }

        static SwitchSoundToggle SoundToggle(Transform parent)
        {
            var go = UI("SoundToggle", parent);
            go.AddComponent<Image>();
            var toggle = go.AddComponent<Toggle>();
            var sst = go.AddComponent<SwitchSoundToggle>().Set("_toggle", toggle)
                .Set("s_isOnSound", new Sprite("soundOn")).Set("s_noSound", new Sprite("soundOff"));
            toggle.onValueChanged.AddListener(on => sst.ToggleChange());
            return sst;
        }

        static SoundManager SoundManager()
        {
            var go = Obj("SoundManager");
            var sm = go.AddComponent<SoundManager>();
            AudioSource Source(string name, string clip = null) => Audio(Obj(name, go.transform), clip);
            sm.musicData = p.musicData;
            return sm.Set("_buttonClick", Source("ButtonClick", "click"))
                .Set("selectSound", Source("SelectSound", "select")).Set("buyingSound", Source("BuyingSound", "buy"))
                .Set("music", Source("Music")).Set("musicBg", Source("MusicBg"))
                .Set("musicBgClips", p.musicData.musicDatas.Take(3).Select(m => Resources.Load<AudioClip>("Music/" + m.fileName)).ToArray());
        }

        static void BuildMenu()
        {
            var sound = SoundManager();
            Common();
            var transition = Obj("TransitionScene").AddComponent<TransitionScene>();
            var overlay = Img("Overlay", transition.transform);
            overlay.color = Color.clear;
            transition.Set("overlay", overlay);
            Obj("AppsFlyer").AddComponent<MyAppflyer>();
            Obj("Firebase").AddComponent<MyFirebaseAnalytics>();

            var canvasGo = UI("Canvas", null);
            var canvas = canvasGo.AddComponent<Canvas>();
            canvasGo.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
            var c = canvasGo.transform;
            sound.Set("_soundToggle", SoundToggle(c));

            var menu = UI("MenuScene", c).AddComponent<MenuScene>();
            menu.backgrounds = Enumerable.Range(1, 3).Select(i =>
            {
                var bg = Img("Background" + i, menu.transform);
                bg.transform.localPosition = new Vector3(0, (i - 1) * 300, 0);
                return bg;
            }).ToArray();
            menu.songNames = SongNames;
            menu.autherNames = Authors;
            menu.linkDownload = SongNames.Select(n => SongServer + "/" + n + ".mp3").ToArray();
            menu.endlessBtn = Btn("EndlessButton", c, menu.OnButtonEndless);
            Btn("LevelsButton", c, menu.OnButtonLevel);
            Btn("LoadFileButton", c, menu.LoadFile);
            menu.unlockWarning = Label("UnlockWarning", c, "Watch an ad to unlock this song");
            menu.unlockWarning.color = new Color(1, 1, 1, 0);
            var menuOverlay = Img("MenuOverlay", c, null, false);
            menuOverlay.color = Color.black;
            menu.Set("overlay", menuOverlay);

            var list = UI("SongList", c).AddComponent<ScrollRect>();
            list.content = UI("SongContent", list.transform).GetComponent<RectTransform>();
            list.onValueChanged.AddListener(menu.OnSongBGScrollViewChange);
            for (int i = 1; i <= 4; i++)
            {
                var level = UI("Level" + i, list.content);
                var button = level.AddComponent<LevelButton>();
                button.Set("unlocked", new Sprite("unlocked")).Set("locked", new Sprite("locked"))
                    .Set("rewardAdsSprite", new Sprite("rewardAds")).Set("starYellow", new Sprite("starYellow"))
                    .Set("background", level.AddComponent<Image>())
                    .Set("songNameText", Label("SongName", level.transform)).Set("autherNameText", Label("Author", level.transform))
                    .Set("stars", Enumerable.Range(1, 3).Select(s => Img("Star" + s, level.transform, "starGrey")).ToArray())
                    .Set("buttonPlay", Btn("Play", level.transform, button.OnPressed));
            }

            var view = UI("DownloadView", c).AddComponent<DownloadView>();
            view.bg = UI("DownloadPanel", view.transform, false);
            var panel = view.bg.transform;
            view.title = Label("DownloadTitle", panel, "Download");
            view.songNameText = Label("DownloadSong", panel);
            view.songAutherText = Label("DownloadAuthor", panel);
            view.percentText = Label("Percent", panel, "0%");
            view.processBar = Img("Progress", panel);
            view.processBar.fillAmount = 0;
            view.downloadFailText = Label("DownloadFail", panel, "Download failed", false);
            view.downloadBtn = Btn("PlayDownloaded", panel, view.OnDownLoadButton);
            view.downloadBtn.interactable = false;
            view.closeBtn = Btn("CloseDownload", panel, view.OnClosePopup, () => view.bg.SetActive(false));
            menu.downloadView = view;

            Shop(c);
            DailyReward(c);
            UI("Title", c).AddComponent<TittleCanvasScale>().Set("_canvas", canvas);
            var icons = UI("Icons", c).AddComponent<IconPreview>();
            icons.icons = p.cars.carSprites;
        }

        static void Shop(Transform c)
        {
            var shop = UI("Shop", c).AddComponent<ShopManager>();
            shop.carsSprite = p.cars;
            shop.renderCarShop = true;
            shop.goldText = Label("Gold", shop.transform);
            var scrollGo = UI("ShopScroll", shop.transform);
            var scroll = scrollGo.AddComponent<ScrollRect>();
            scroll.content = UI("ShopContent", scrollGo.transform).GetComponent<RectTransform>();
            var snap = scrollGo.AddComponent<ScrollSnapRect>();
            var ring = UI("Ring", shop.transform, false);
            ring.AddComponent<Image>();
            shop.Set("_content", scroll.content).Set("carShopPrefab", p.carShop).Set("particle_smokeBuyingCar", p.buySmoke)
                .Set("triangleSelect", Img("Triangle", shop.transform).gameObject).Set("ringPickedCar", ring).Set("scrollSnap", snap);
            var random = Btn("RandomButton", shop.transform, shop.RandomCarsInShop);
            random.gameObject.AddComponent<HighLightAnimation>().Set("_image", random.GetComponent<Image>());
            Btn("WatchAdsButton", shop.transform, shop.OnButtonWatchAds);
        }

        static void DailyReward(Transform c)
        {
            var daily = UI("DailyReward", c).AddComponent<DailyRewardManager>();
            var panel = UI("RewardPanel", daily.transform, false);
            var rewards = UI("Rewards", panel.transform);
            int[] coins = { 50, 100, 150, 200, 0 };
            for (int day = 1; day <= 5; day++)
            {
                var go = UI("Day" + day, rewards.transform);
                var image = go.AddComponent<Image>();
                var reward = go.AddComponent<MyReward>();
                reward.Set("recievedIcon", Img("Received", go.transform, "tick", false).gameObject)
                    .Set("spriteActiveReward", new Sprite("rewardActive")).Set("_image", image);
                reward.rewardValue = coins[day - 1];
                reward.randomCarDay = day == 5;
            }
            daily.Set("rewardPanel", panel).Set("rewardContain", rewards.transform)
                .Set("buttonGetReward", Btn("GetRewardButton", panel.transform, daily.GetReward));
        }

        /// <summary>The car with its physics, views, sounds, collider and smoke; tag Player.</summary>
        static PlayerMovement Car(CameraFollow follow)
        {
            var car = Obj("Car", null, "Player");
            car.transform.position = new Vector3(0, -6.23f, -1);
            car.AddComponent<SpriteRenderer>().sprite = new Sprite("car1");
            car.AddComponent<Rigidbody2D>().isKinematic = true;
            car.AddComponent<SpringJoint2D>().enabled = false;
            car.AddComponent<LineRenderer>().enabled = false;
            car.AddComponent<CircleCollider2D>().radius = 0.3f;
            var move = car.AddComponent<PlayerMovement>();
            var view = car.AddComponent<CarView>();
            var sound = car.AddComponent<CarSound>();
            var crash = car.AddComponent<CarCollider>();
            var sling = Obj("Sling", car.transform);
            sling.AddComponent<SpriteRenderer>();
            view.Set("wheels", new[] { Obj("WheelL", car.transform, new Vector3(-0.2f, -0.3f, 0)).transform, Obj("WheelR", car.transform, new Vector3(0.2f, -0.3f, 0)).transform })
                .Set("wheelRim_p", p.wheelTrail).Set("contain", Obj("Trails").transform).Set("slingDrift", sling.AddComponent<SlingDrift>());
            sound.Set("driftAudio", Audio(car, "drift")).Set("crashAudio", Audio(car, "crash")).Set("pickCoinAudio", Audio(car, "coin"))
                .Set("engineSound", Audio(car, "engine")).Set("oneShotSound", Audio(car))
                .Set("hitStarSound", Blank("hitStar")).Set("speedUpSound", Blank("speedUp"));
            move.Set("_carView", view).Set("_carSound", sound);
            crash.Set("_playerMove", move).Set("_carSound", sound).Set("_carView", view).Set("carCrash_efx", p.crash)
                .Set("_cameraFollow", follow).Set("coinPickedParticles", p.coinPicked);
            var smoke = Obj("Smoke", car.transform, new Vector3(0, -0.5f, 0));
            smoke.AddComponent<SmokeScript>().Set("exhaust", smoke.AddComponent<ParticleSystem>())
                .Set("exhaustRender", smoke.AddComponent<ParticleSystemRenderer>());
            follow.Set("car", car.transform);
            return move;
        }

        static CameraFollow FollowCamera() => Common().AddComponent<CameraFollow>();

        /// <summary>A canvas holding the sound toggle, and the scene's SoundManager.</summary>
        static Transform SoundCanvas()
        {
            var canvasGo = UI("Canvas", null);
            canvasGo.AddComponent<Canvas>();
            SoundManager().Set("_soundToggle", SoundToggle(canvasGo.transform));
            return canvasGo.transform;
        }

        static void BuildMain()
        {
            var follow = FollowCamera();
            var c = SoundCanvas();
            var gm = Obj("GameManager").AddComponent<GameManager>();
            var ways = Obj("WayInitialization").AddComponent<WayInitialization>();
            var shop = Obj("ShopManager").AddComponent<ShopManager>();
            shop.carsSprite = p.cars;
            foreach (var y in new[] { -3.23f, 2.853f }) UnityEngine.Object.Instantiate(p.ways.straight, new Vector3(0, y, 0), Quaternion.identity);
            var car = Car(follow);
            ways.holdPrefab = p.hold;
            ways.releasePrefab = p.release;
            ways.Set("_carView", car.GetComponent<CarView>());

            var ui = UI("UIManager", c).AddComponent<UIManager>();
            var u = ui.transform;
            ui.cointText = Label("Coins", u, "0");
            ui.highScore = Label("HighScore", u, "0", false);
            ui.newHighScoreImage = Img("NewHighScore", u, "newHighScore", false);
            var tap = Label("TapToStart", u, "Tap to start");
            tap.gameObject.AddComponent<TapToStartAnimation>().Set("_text", tap);
            ui.tapStart_go = tap.gameObject;
            ui.tapToGoAfterRevive = Label("TapToGoAfterRevive", u, "Tap to go", false).gameObject;
            ui.perfectText = Label("Perfect", u, "", false);
            ui.starPrefab = p.flyingStar;
            var bar = UI("RunPowerBar", c).AddComponent<RunPowerBar>();
            bar.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 40);
            bar.car = UI("BarCar", bar.transform).GetComponent<RectTransform>();
            bar.powerBar = Img("BarFill", bar.transform);
            bar.powerBar.fillAmount = 0;
            bar.stars = Enumerable.Range(1, 3).Select(i => Img("BarStar" + i, bar.transform, "starGrey", false)).ToArray();
            bar.starActive = new Sprite("starActive");
            ui.runPower = bar;
            var opacityPanel = UI("OpacityPanel", u);
            ui.Set("b_openShop", Btn("ShopButton", u)).Set("b_setting", Btn("SettingButton", u).gameObject).Set("b_noAd", Btn("NoAdButton", u))
                .Set("screenBlock", UI("ScreenBlock", u)).Set("opacityScreen", Img("OpacityScreen", opacityPanel.transform).gameObject);

            Btn("PauseButton", c, gm.PauseGame);
            ui.pausePanel = UI("PausePanel", c, false);
            Btn("ResumeButton", ui.pausePanel.transform, gm.RemuseGame);
            Btn("PauseHomeButton", ui.pausePanel.transform, gm.OnButtonHome);

            var lose = UI("LosePanel", c, false).AddComponent<LosePanel>();
            var l = lose.transform;
            lose.pointText = Label("Percent", l, "0%");
            lose.highScoreText = Label("LoseHighScore", l, "", false);
            lose.retryBtn = Btn("RetryButton", l, gm.OnButtonRetry);
            lose.homeBtn = Btn("HomeButton", l, gm.OnButtonHome);
            lose.reviveBtn = Btn("ReviveButton", l, gm.ContinueGame);
            Btn("NextButton", l, gm.OnButtonNext);
            lose.resultImage = Img("Result", l);
            lose.rewardImg = Img("Reward", l);
            lose.starsContent = UI("Stars", l).transform;
            for (int i = 1; i <= 3; i++) Img("Star" + i, lose.starsContent, "starGrey");
            lose.yellowStar = new Sprite("starYellow");
            lose.Set("pointTextMaingame", ui.cointText.gameObject);
            ui.Set("_losePanel", lose);

            gm.cameraFollow = follow;
            gm.colorsBackground = new[] { new Color(0.2f, 0.1f, 0.3f), new Color(0.1f, 0.3f, 0.3f), new Color(0.3f, 0.2f, 0.1f) };
            gm.DoChangeColorBg = true;
            gm.Set("losePanel", lose).Set("_camera", follow.GetComponent<Camera>());
        }

        /// <summary>Up, a right turn, right, a left turn, up, the finish line, two straights.</summary>
        static void BuildTutorial()
        {
            var follow = FollowCamera();
            var c = SoundCanvas();
            var car = Car(follow);
            var track = new Track(p.ways, Obj("level", null, "level").transform, new Vector2(0, -6.23f - 3), Vector2.up);
            track.Straight();
            track.Straight();
            track.Straight();
            track.Turn(false);
            track.Straight();
            track.Turn(true);
            track.Straight();
            track.Finish();
            track.Straight();
            track.Straight();

            var tm = Obj("TutorialManager").AddComponent<TutorialManager>();
            tm.carMove = car;
            tm.cameraFollow = follow;
            tm.tapToStartObj = Label("TapToStart", c, "Tap to start").gameObject;
            tm.tutorialText = Label("TutorialText", c, "", false);
            tm.screenBlock = UI("ScreenBlock", c);
            var win = UI("WinPanel", c, false).AddComponent<WinPanel>();
            win.victoryImage = Img("Victory", win.transform);
            win.crowImage = Img("Crown", win.transform);
            win.nextBtn = Btn("WinNextButton", win.transform, tm.LoadHomeScene);
            win.homeBtn = Btn("WinHomeButton", win.transform, tm.LoadHomeScene);
            win.rewardImg = Img("WinReward", win.transform);
            win.stars = Enumerable.Range(1, 3).Select(i => Img("WinStar" + i, win.transform, "starGrey")).ToArray();
            tm.winPanel = win.gameObject;
        }

        /// <summary>Lays WayPrefabs pieces by hand, the way WayInitialization turns and places them.</summary>
        sealed class Track
        {
            readonly WayPrefabsSO ways;
            readonly Transform parent;
            Vector2 pos, dir;

            public Track(WayPrefabsSO ways, Transform parent, Vector2 start, Vector2 dir)
            {
                this.ways = ways;
                this.parent = parent;
                pos = start;
                this.dir = dir;
            }

            public void Straight() => Place(ways.straight, 6, dir.x != 0 ? 90 : 0);

            public void Finish() => Place(ways.finishLine, 6, dir.x != 0 ? 90 : 0);

            void Place(GameObject prefab, float length, float angle)
            {
                var piece = UnityEngine.Object.Instantiate(prefab, parent);
                piece.transform.position = pos + dir * length / 2;
                piece.transform.localEulerAngles = new Vector3(0, 0, angle);
                pos += dir * length;
            }

            public void Turn(bool left)
            {
                var piece = UnityEngine.Object.Instantiate(ways.curve, parent);
                float half = 5.4079995f / 2;
                var come = dir;
                piece.transform.position = pos + dir * half;
                float heading = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
                piece.transform.localEulerAngles = new Vector3(0, 0, left ? heading : heading + 90);
                dir = left ? new Vector2(-dir.y, dir.x) : new Vector2(dir.y, -dir.x);
                var drift = UnityEngine.Object.Instantiate(ways.drift, piece.transform).GetComponent<DriftPoint>();
                drift.transform.position = piece.GetComponent<Curve>().driftPos.position;
                drift.directionCome = come;
                drift.direction = dir;
                drift.clockwise = !left;
                pos = (Vector2)piece.transform.position + dir * half;
            }
        }
    }
}
