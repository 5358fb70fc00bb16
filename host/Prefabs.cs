// The prefabs and assets that the project's asset files would hold, built in code and registered
// with Resources where the scripts load them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public class Prefabs
    {
        public WayPrefabsSO ways;
        public MusicDataSO musicData;
        public CarsSpriteScriptable cars;
        public GameObject carShop, buySmoke, crash, coinPicked, wheelTrail, hold, release, flyingStar;

        public const float RoadHalfWidth = 1.2f, CurveDrift = 2.704f;

        public static Prefabs Create()
        {
            var p = new Prefabs();
            p.musicData = ScriptableObject.CreateInstance<MusicDataSO>();
            p.ways = ScriptableObject.CreateInstance<WayPrefabsSO>();
            p.cars = ScriptableObject.CreateInstance<CarsSpriteScriptable>();
            Engine.Prefab(() =>
            {
                p.ways.straight = Straight();
                p.ways.curve = Curve();
                p.ways.drift = Obj("drift");
                p.ways.drift.AddComponent<DriftPoint>();
                p.ways.drift.AddComponent<Rigidbody2D>().isKinematic = true;
                var driftTrigger = p.ways.drift.AddComponent<CircleCollider2D>();
                driftTrigger.radius = 0.2f;
                driftTrigger.isTrigger = true;
                p.ways.coin = Obj("coin", null, "coin");
                p.ways.coin.AddComponent<SpriteRenderer>();
                p.ways.coin.AddComponent<Coin>();
                var coinBox = p.ways.coin.AddComponent<BoxCollider2D>();
                coinBox.size = new Vector2(0.6f, 0.6f);
                coinBox.isTrigger = true;
                p.ways.star = Obj("star", null, "star");
                p.ways.star.AddComponent<SpriteRenderer>();
                p.ways.star.AddComponent<CircleCollider2D>().isTrigger = true;
                p.ways.finishLine = Obj("finishLine");
                p.ways.finishLine.AddComponent<FinishLine>();
                var line = p.ways.finishLine.AddComponent<BoxCollider2D>();
                line.size = new Vector2(RoadHalfWidth * 2, 0.5f);
                line.isTrigger = true;
                p.ways.arrow = Obj("arrow");
                p.ways.arrow.AddComponent<SpriteRenderer>();
                p.ways.arrow.AddComponent<SpeedArrow>();
                p.ways.speedUpWaysNumber = 3;

                p.cars.carSprites = Enumerable.Range(1, 7).Select(i => new Sprite("car" + i)).ToArray();
                p.cars.firstCarEfx = Effect("firstCarEfx", false);
                p.cars.sixCarEfx = Effect("sixCarEfx", false);
                p.cars.sevenCarEfx = Effect("sevenCarEfx", false);
                int[] prices = { 0, 100, 200, 300, 400, 800, 1000 };
                p.cars.carPrices = prices.Select((price, i) => new CarPrice { carType = "car" + (i + 1), price = price }).ToList();

                p.carShop = CarShopSlot();
                p.buySmoke = Effect("buySmoke");
                p.crash = Effect("crash");
                p.coinPicked = Effect("coinPicked");
                p.wheelTrail = Obj("wheelTrail");
                p.wheelTrail.AddComponent<LineRenderer>();
                p.hold = Obj("hold");
                p.hold.AddComponent<SpriteRenderer>().sprite = new Sprite("hold");
                p.release = Obj("release");
                p.release.AddComponent<SpriteRenderer>().sprite = new Sprite("release");
                p.flyingStar = UI("flyingStar", null);
                p.flyingStar.AddComponent<Image>().sprite = new Sprite("star");
                return p;
            });
            Engine.RegisterAsset("WayPrefabs", p.ways);
            Engine.RegisterAsset("MusicData", p.musicData);
            return p;
        }

        static GameObject Straight()
        {
            var go = Obj("straight", null, "wall");
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Way>();
            foreach (var x in new[] { -RoadHalfWidth, RoadHalfWidth })
                go.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(x, -3), new Vector2(x, 3) };
            return go;
        }

        /// <summary>A quarter turn left from heading up: arcs about driftPos from 0° to 90°.</summary>
        static GameObject Curve()
        {
            var go = Obj("curve", null, "curvewall");
            go.AddComponent<SpriteRenderer>();
            var curve = go.AddComponent<Curve>();
            var pivot = new Vector2(-CurveDrift, -CurveDrift);
            curve.driftPos = Obj("driftPos", go.transform, pivot).transform;
            curve.coinPlace = Obj("coinPlace", go.transform, new Vector3(-0.792f, -0.792f, 0)).transform;
            foreach (var r in new[] { CurveDrift - RoadHalfWidth, CurveDrift + RoadHalfWidth })
            {
                var points = new List<Vector2>();
                for (int i = 0; i <= 12; i++)
                {
                    float a = i * Mathf.PI / 24;
                    points.Add(pivot + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * r);
                }
                go.AddComponent<EdgeCollider2D>().points = points.ToArray();
            }
            return go;
        }

        static GameObject CarShopSlot()
        {
            var go = UI("carShop", null);
            var slot = go.AddComponent<CarShop>();
            slot._image = Img("Image", go.transform);
            slot.lockImage = Img("Lock", go.transform, "lock");
            slot.carPriceText = Label("Price", go.transform);
            slot.Set("b_buy", Btn("Buy", go.transform, slot.BuyCar));
            slot.Set("b_select", Btn("Select", go.transform, slot.SelectCar));
            slot.trianglePos = UI("TrianglePos", go.transform).transform;
            slot.trianglePos.localPosition = new Vector3(0, 150, 0);
            return go;
        }
    }
}
