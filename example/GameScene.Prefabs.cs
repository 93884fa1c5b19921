using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using AdsManagement;
using T = PoolableObject.Types;

/// <summary>
/// The prefabs: assets that never wake, registered as resources ("Prefabs/&lt;name&gt;"), one for
/// each type the pools are asked for, the shop card, the prediction point, the tutorial spike and
/// the editor ad agent's ads. Bricks are 12 units long with their ground at y 0.
/// </summary>
public static partial class GameScene
{
    static GameObject[] sounds, effects, worldBricks, spawnables;
    static GameObject arrow, trollStone, spit, tutorialBrick, groupKill, shopCard, predictionPoint, spikeTuto;

    static void BuildPrefabs()
    {
        sounds = new[] { T.SFX_arrowImpact_boom, T.SFX_bend_bow, T.SFX_bonus_get, T.SFX_bulletTime_Intro, T.SFX_bulletTime_Outro,
            T.SFX_groupKill_Fail, T.SFX_groupKill_Success, T.SFX_jump, T.SFX_landing_jump, T.SFX_playerDeath,
            T.SFX_shot_classic, T.SFX_shot_head }.Select(Sound).ToArray();
        effects = new[] { T.Fx_Explosion, T.FX_Hammer_wave, T.Fx_landingSnow }
            .Select(t => { GameObject fx = Prefab(t.ToString(), t); fx.AddComponent<ParticleSystem>(); return fx; }).ToArray();
        arrow = Arrow<ArrowWeaponController>("Arrow", T.Arrow);
        trollStone = Arrow<TrollStoneWeaponController>("Troll_stone", T.Troll_stone);
        spit = Spit();
        spawnables = new[] { Enemy("Enemy_Flying_Bird", T.Enemy_Flying_Bird), Enemy("PowerUp_BulletTime", T.PowerUp_BulletTime),
            Enemy("PowerUp_MultipleShot", T.PowerUp_MultipleShot), Enemy("PowerUp_TNT", T.PowerUp_TNT), Enemy("PowerUp_Guide", T.PowerUp_Guide) };
        tutorialBrick = Brick("Brick_Tutorial_00", T.Brick_Tutorial_00);
        GameObject spiked = WorldBrick(Brick("Brick_Spike", T.Brick_World_00), 1, 0);
        GameObject spike = Go("Spike", spiked, 0, 0.3f);
        Box(spike, 1f, 0.6f, true);
        spike.AddComponent<HazardController>();
        spike.AddComponent<HazardWeaponCollision>();
        GameObject dark = WorldBrick(Brick("Brick_Dark", T.Brick_World_00), 2, 100, (-2f, 3.5f, T.Enemy_Flying_Bird), (3f, 5f, T.Enemy_Flying_Bird));
        Box(Go("DarkZone", dark, 0, 5), 12f, 30f, true).tag = "DarkZone";
        worldBricks = new[]
        {
            WorldBrick(Brick("Brick_Plain", T.Brick_World_00), 0, 0, (3f, 1.2f, T.Enemy_Flying_Bird)),
            WorldBrick(Brick("Brick_PowerUps", T.Brick_World_00), 0, 0, (-4f, 6f, T.PowerUp_BulletTime),
                (-1f, 6f, T.PowerUp_MultipleShot), (2f, 6f, T.PowerUp_TNT), (5f, 6f, T.PowerUp_Guide)),
            WorldBrick(Brick("Brick_Gap", T.Brick_World_00, -1.5f, 1.5f), 1, 0),
            spiked,
            dark,
            WorldBrick(Brick("Brick_Spit", T.Brick_World_00), 3, 0, (4f, 1f, T.Enemy_Spiter_projectile)),
        };

        groupKill = Prefab("Feedback_GroupKill", T.Feedback_GroupKill, "Prefabs/", true);
        Animator groupKillAnimator = groupKill.AddComponent<Animator>();
        Animator.HostAddClipEvent(groupKillAnimator, "Show", 1.5f, "PoolFeedback");
        Fill(groupKill.AddComponent<GroupKill>(), "score", Txt(groupKill, "Score"), "groupKillTitle", Txt(groupKill, "Title"),
            "animator", groupKillAnimator);

        predictionPoint = Prefab("PredictionPoint");
        predictionPoint.AddComponent<SpriteRenderer>();
        spikeTuto = Prefab("SpikeTuto");
        Box(spikeTuto, 1f, 3.2f, true);
        spikeTuto.AddComponent<HazardController>();
        shopCard = ShopCardPrefab();

        GameObject interstitial = Prefab("EditorIniterstitial", null, "", true);
        Btn(interstitial, "Close", interstitial.AddComponent<EditorAgentInterstitial>().OnClickClose);
        GameObject video = Prefab("EditorRewardedVideo", null, "", true);
        EditorAgentRewardedVideo videoAgent = video.AddComponent<EditorAgentRewardedVideo>();
        Btn(video, "Skip", videoAgent.OnClickSkip);
        Btn(video, "Close", videoAgent.OnClickClose);
        Prefab("EditorPhoneBannerTop", null, "", true);
        Prefab("EditorPhoneBannerBottom", null, "", true);
    }

    /// <summary>An asset: registered before anything is added, so it never wakes.</summary>
    static GameObject Prefab(string name, T? type = null, string folder = "Prefabs/", bool ui = false)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        EngineHost.RegisterResource(folder + name, go);
        assets.Add(go);
        if (type.HasValue)
        {
            go.AddComponent<PoolableObject>().PrefabType = type.Value;
        }
        return go;
    }

    static GameObject Sound(T type)
    {
        GameObject go = Prefab(type.ToString(), type);
        go.AddComponent<AudioSource>().clip = AudioClip.Create(type.ToString(), 4410, 1, 44100, false);
        go.AddComponent<SfxLauncher>();
        return go;
    }

    /// <summary>The arrow (or the troll's stone): a kinematic body moved by its custom physic, a
    /// sprite, a trail and the trigger child that tells what it touched.</summary>
    static GameObject Arrow<TW>(string name, T type) where TW : ArrowWeaponController
    {
        GameObject go = Prefab(name, type);
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        Animator.HostAddClipEvent(go.AddComponent<Animator>(), "hidden", 0.3f, "EndOfFadeAnimationEvent");
        go.AddComponent<ArcherArrowCustomPhysic>();
        Go("Sprite", go).AddComponent<SpriteRenderer>();
        Go("Trail", go).AddComponent<TrailRenderer>().time = 0.4f;
        GameObject detector = Go("Detector", go);
        detector.AddComponent<CircleCollider2D>().radius = 0.2f;
        detector.GetComponent<CircleCollider2D>().isTrigger = true;
        detector.AddComponent<ArrowCollisionDetector>();
        go.AddComponent<TW>();
        return go;
    }

    /// <summary>The spitter's spit: it flies at the archer faster than the world and explodes on
    /// the archer's body or an arrow; its "Explode" clip ends with OnExplosionFinish.</summary>
    static GameObject Spit()
    {
        GameObject go = Prefab("Enemy_Spiter_projectile", T.Enemy_Spiter_projectile);
        Animator.HostAddClipEvent(go.AddComponent<Animator>(), "Explode", 0.3f, "OnExplosionFinish");
        Go("Sprite", go).AddComponent<SpriteRenderer>();
        go.AddComponent<CircleCollider2D>().radius = 0.3f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        go.AddComponent<EnemyProjectile>();
        go.AddComponent<EnemySpiterProjectileCustomPhysic>().AppliedHorizontalSpeed = 0.5f;
        go.AddComponent<EnemySpiterProjectileWeaponController>();
        return go;
    }

    /// <summary>An enemy or a power-up (shot to be collected): its state machine, its death clip
    /// that ends with DeathAnimationEnded, and its hit boxes.</summary>
    static GameObject Enemy(string name, T type)
    {
        GameObject go = Prefab(name, type);
        Animator.HostAddClipEvent(go.AddComponent<Animator>(), "Death", 0.5f, "DeathAnimationEnded");
        go.AddComponent<EnemyOnDamage>();
        bool bird = type == T.Enemy_Flying_Bird;
        if (bird)
        {
            go.AddComponent<FlyingBirdStateController>();
        }
        else
        {
            go.AddComponent<EnemyStateController>();
        }
        Go("Sprite", go).AddComponent<SpriteRenderer>();
        HitBox(go, "Body", 0f, 1f, false);
        if (bird)
        {
            HitBox(go, "Head", 0.7f, 0.4f, true);
        }
        return go;
    }

    static void HitBox(GameObject enemy, string name, float y, float size, bool head)
    {
        GameObject box = Go(name, enemy, 0, y);
        Box(box, size, size, true);
        box.AddComponent<EnemyBodyTakeDamage>();
        box.AddComponent<EnemyWeakPointScore>().headHitBox = head;
    }

    /// <summary>A brick from x -6 to 6: the size edge (the ground, unless the brick has a hole)
    /// and the stuck projectiles' manager.</summary>
    static GameObject Brick(string name, T type, float holeFrom = 0f, float holeTo = 0f)
    {
        GameObject go = Prefab(name, type);
        go.AddComponent<ProjectilesInBrickManager>();
        GameObject size = Go("Size", go);
        if (holeFrom == holeTo)
        {
            GroundEdge(size, -6f, 6f);
        }
        else
        {
            Edge(size, -6f, 6f);
            GroundEdge(Go("GroundA", go), -6f, holeFrom);
            GroundEdge(Go("GroundB", go), holeTo, 6f);
        }
        size.AddComponent<BrickSizeCalculator>();
        return go;
    }

    static void GroundEdge(GameObject go, float fromX, float toX)
    {
        go.layer = ground;
        Edge(go, fromX, toX);
        go.AddComponent<ColliderSortingLayer>();
    }

    static GameObject WorldBrick(GameObject brick, int difficulty, int bonusPoints, params (float x, float y, T type)[] elements)
    {
        brick.AddComponent<EnemiesInBrickManager>().BonusPoints = bonusPoints;
        WorldBrickDefinition definition = brick.AddComponent<WorldBrickDefinition>();
        definition.difficulty = difficulty;
        definition.spawnPoints = elements.Select((e, i) => Go("Spawn" + i, brick, e.x, e.y).transform).ToArray();
        definition.spawnableElementTypes = elements.Select(e => e.type).ToArray();
        return brick;
    }

    static GameObject ShopCardPrefab()
    {
        GameObject go = Prefab("ShopCard", null, "Prefabs/", true);
        go.AddComponent<Button>();
        go.AddComponent<Animator>();
        ShopCard card = go.AddComponent<ShopCard>();
        GameObject gauges = Ui("Gauges", go);
        Fill(card, "_icon", Img(go, "Icon"),
            "_titleTranslate", Txt(go, "Title", "Loading").GetComponent<TranslationByKey>(),
            "_DescriptionTranslate", Txt(go, "Description", "Loading").GetComponent<TranslationByKey>(),
            "_priceTxt", Txt(go, "Price"), "_purchasePriceTxt", Txt(go, "PurchasePrice"), "_hardPriceTxt", Txt(go, "HardPrice"),
            "_earnCoinTxt", Txt(go, "EarnCoin"), "_stockTxt", Txt(go, "Stock"),
            "_lvlGages", Enumerable.Range(0, 4).Select(i => Img(gauges, "Gauge" + i)).ToList(),
            "_buttonAvailable", Ui("Buy", go), "_comingSoonObj", Ui("ComingSoon", go), "_completeObj", Ui("Complete", go),
            "_purchaseObj", Ui("Purchase", go), "_freeObj", Ui("Free", go), "_hardCurrencyObj", Ui("HardCurrency", go),
            "_notConnectedObj", Ui("NotConnected", go), "_unavailableObj", Ui("Unavailable", go));
        go.GetComponent<Button>().onClick.AddListener(card.OnClickBuyButton);
        return go;
    }
}
