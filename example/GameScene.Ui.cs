using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene's canvases: HUD, title menu, tutorial, objectives, pause, debug, power-ups, revive,
/// end screen, shop and options, with the listeners the scene sets on their buttons, toggles and
/// sliders, and the clip events of their animators.
/// </summary>
public static partial class GameScene
{
    static GameObject ScoringUi(out ScoringViewManager view, out Transform dots)
    {
        GameObject go = CanvasRoot("ScoringUI");
        go.tag = "ScoringUI";
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
        Animator animator = go.AddComponent<Animator>();
        view = go.AddComponent<ScoringViewManager>();
        view.animator = animator;
        view.coinText = Txt(go, "Coin");
        view.coinAnimator = view.coinText.gameObject.AddComponent<Animator>();
        view.gainedCoinText = Txt(go, "GainedCoin");
        view.lvlText = Txt(go, "Level");
        Fill(view, "_scoreText", Txt(go, "Score"),
            "_actionFeedbacks", Enumerable.Range(0, 3).Select(i => Hidden(Txt(go, "Feedback" + i))).ToList(),
            "_historyTexts", Enumerable.Range(0, 3).Select(i => Hidden(Txt(go, "History" + i))).ToList(),
            "_coins", Enumerable.Range(0, 3).Select(i => Hidden(Ui("CoinIcon" + i, go).transform)).ToList(),
            "_objectiveDoneText", Hidden(Txt(go, "ObjectiveDone")));
        GameObject combo = Ui("Combo", go);
        Set(combo.AddComponent<ComboFeedback>(), "_comboText", Hidden(Txt(combo, "Text")));
        Txt(go, "Fps").gameObject.AddComponent<ShowFps>();
        dots = Ui("TrajectoryDots", go).transform;
        return go;
    }

    static GameObject MenuUi(Camera menuCamera)
    {
        GameObject go = CanvasRoot("MenuUI");
        MenuManager menu = go.AddComponent<MenuManager>();
        GameObject title = Ui("TitlePanel", go);
        Button play = Btn(title, "Play", menu.OnClickStart, "Play");
        Button shop = Btn(title, "Shop", null, "Shop");
        shop.gameObject.AddComponent<Animator>();
        shop.onClick.AddListener(shop.gameObject.AddComponent<ShopButton>().SetClicked);
        shop.onClick.AddListener(menu.OnClickShop);
        Btn(title, "Options", menu.OnClickOptions, "Options");
        Fill(menu, "_menuCamera", menuCamera, "_titlePanel", title, "_startButton", play, "_shopButton", shop,
            "_deathFlashAnimator", Ui("DeathFlash", go).AddComponent<Animator>());
        return go;
    }

    static GameObject TouchFeedbackCanvas(out TouchFeedback feedback)
    {
        GameObject go = CanvasRoot("TouchFeedback");
        go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
        Animator animator = go.AddComponent<Animator>();
        feedback = go.AddComponent<TouchFeedback>();
        GameObject arrowParent = Ui("ArrowParent", go);
        GameObject dotJump = Ui("DotJump", go);
        dotJump.AddComponent<Animator>();
        Fill(feedback, "_dot", RectOf(Ui("Dot", go)), "_arrowParent", RectOf(arrowParent),
            "_arrow", RectOf(Ui("Arrow", arrowParent)), "_dotJump", RectOf(dotJump), "_animator", animator, "_canvas", go.GetComponent<Canvas>());
        return go;
    }

    /// <summary>The tutorial's canvas. Its animator's clips call the tutorial animation events:
    /// the modals on "Next", the loops hidden on "Hit", the end on "Skip".</summary>
    static GameObject TutorialCanvas()
    {
        GameObject go = CanvasRoot("TutorialCanvas");
        Clips(go, ("Next", 0.5f, "SetBothModal", 1), ("Hit", 0.2f, "HideAllLoop", null),
            ("Skip", 0.2f, "SetBothModal", 0), ("Skip", 0.5f, "TutorialFinished", null));
        TutorialAnimationEvent events = go.AddComponent<TutorialAnimationEvent>();
        events.UpgradePhaseEvent = new IntUnityEvent();
        events.TutoDoneEvent = new UnityEvent();
        TutorialMobileAnimationEvent mobile = go.AddComponent<TutorialMobileAnimationEvent>();
        Btn(go, "Next", null, "Next");
        Btn(go, "Skip", null, "Back").gameObject.AddComponent<Animator>();
        foreach (string name in new[] { "ArrowIcons", "JumpIcons", "TouchIcon", "LeftTouchIcon", "LeftLoop", "RightLoop", "ShootLoop", "JumpLoop" })
        {
            Ui(name, go).AddComponent<Animator>();
        }
        GameObject modal = Go("Modal", go);
        modal.tag = "Modal";
        Go("Left", modal).AddComponent<Animator>();
        Go("Right", modal).AddComponent<Animator>();
        Go("ClickSfx", go).AddComponent<AudioSource>();
        Go("DeathSfx", go).AddComponent<AudioSource>();
        Txt(go, "Hint", "TutorialTapToShoot");
        Fill(mobile, "_shootLoopAnimator", Anim(go, "ShootLoop"), "_jumpLoopAnimator", Anim(go, "JumpLoop"));
        return go;
    }

    static readonly (float target, Objective.ObjectiveType type)[] objectives =
    {
        (3, Objective.ObjectiveType.Kills), (50, Objective.ObjectiveType.Meters), (1, Objective.ObjectiveType.Headshots),
        (1, Objective.ObjectiveType.JumpShots), (3, Objective.ObjectiveType.Combos), (10, Objective.ObjectiveType.Kills),
        (1, Objective.ObjectiveType.GroupKills), (200, Objective.ObjectiveType.Meters), (2, Objective.ObjectiveType.LongShots),
        (2, Objective.ObjectiveType.QuickShots), (1, Objective.ObjectiveType.BackShots), (2, Objective.ObjectiveType.CloseShots),
        // Three "next update" objectives no run can do, so that the three slots always hold one.
        (1, Objective.ObjectiveType.Update), (1, Objective.ObjectiveType.Update), (1, Objective.ObjectiveType.Update),
    };

    static GameObject ObjectiveCanvas()
    {
        GameObject go = CanvasRoot("ObjectiveCanvas");
        ObjectivesManager manager = go.AddComponent<ObjectivesManager>();
        Fill(manager, "_objectiveList", objectives.Select(o => new ObjectivesManager.ObjectiveStructure { target = o.target, type = o.type }).ToList(),
            "_currentObjectives", Slots(go, false));
        return go;
    }

    /// <summary>Three objective slots: in a run they appear then hide; in the results and the
    /// pause menu a done one is struck.</summary>
    static List<Objective> Slots(GameObject parent, bool inPause)
    {
        List<Objective> slots = new List<Objective>();
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Ui("Objective" + i, parent);
            Clips(slot, ("Appear", 3f, "ObjectiveHidden", null), ("Result", 0.3f, "CheckIfStrike", null), ("Done", 0.5f, "ObjectiveStriked", null));
            if (inPause)
            {
                Clips(slot, ("Done", 0f, "SetInPause", null));
            }
            Txt(slot, "Text", "Objectives");
            slots.Add(slot.AddComponent<Objective>());
        }
        return slots;
    }

    static GameObject PauseMenuCanvas(out PauseMenu menu, out Button resume)
    {
        GameObject go = CanvasRoot("PauseMenu");
        menu = go.AddComponent<PauseMenu>();
        resume = Btn(go, "Resume", null, "Resume");
        Btn(go, "Back", menu.OnClickBack, "Back");
        GameObject counters = Ui("Counters", go);
        Fill(menu, "_objectiveList", Slots(go, true), "_runCounterTexts", Enumerable.Range(0, 11).Select(i => Txt(counters, "Counter" + i)).ToList());
        return go;
    }

    static GameObject PauseCanvas(PauseMenu menu, MenuDebug debug, Button resume, out PauseHandler handler)
    {
        GameObject go = CanvasRoot("PauseCanvas");
        Button button = Btn(go, "PauseButton", null, "Pause");
        handler = button.gameObject.AddComponent<PauseHandler>();
        Fill(handler, "pauseMenu", menu, "menuDebug", debug);
        button.onClick.AddListener(handler.OnClickButton);
        resume.onClick.AddListener(handler.OnClickButton);
        return go;
    }

    static GameObject DebugMenu(out MenuDebug menu)
    {
        GameObject go = CanvasRoot("DebugMenu");
        menu = go.AddComponent<MenuDebug>();
        menu.back = Btn(go, "Back", null, "Back");
        menu.invincible = Tgl(go, "Invincible");
        menu.difficulty = Sld(go, "Difficulty", 3f);
        menu.comboChange = Ui("Combo", go).AddComponent<InputField>();
        menu.lvlSlider = Sld(go, "Level", 20f);
        MenuDebug debug = menu;
        menu.lvlSlider.onValueChanged.AddListener(value => debug.SetLvlSliderText());
        menu.statText = Txt(go, "Stats");
        menu._lvlTxt = Txt(go, "LevelText");
        Btn(go, "TestNetwork", menu.OnClickTestReseau);
        Btn(go, "LoadData", menu.OnClickLoadData);
        Btn(go, "ResetPrefs", menu.OnClickResetPlayerPrefs);
        Btn(go, "TestConnection", menu.OnClickTestConnection);
        Btn(go, "LogPrefs", menu.OnClickLogPlayerpref);
        Btn(go, "Tnt", menu.OnClickTntPowerUp);
        Btn(go, "Triple", menu.OnClick3WaysPowerUp);
        Btn(go, "BulletTime", menu.OnClickBulletTimePowerUp);
        Btn(go, "Guide", menu.OnClickGuidePowerUp);
        Btn(go, "SetLevel", menu.OnClickSetLevel);
        return go;
    }

    static GameObject PowerUpCanvas(out PowerUpPanel panel)
    {
        GameObject go = CanvasRoot("PowerUpCanvas");
        panel = go.AddComponent<PowerUpPanel>();
        GameObject[] panels = new[] { "BulletTime", "MultipleShot", "Tnt", "Guide" }.Select(n => Hidden(Ui(n, go).transform).gameObject).ToArray();
        Fill(panel, "_panels", panels, "_timeTexts", panels.Select(p => Txt(p, "Time")).ToArray());
        return go;
    }

    static GameObject ReviveCanvas()
    {
        GameObject go = CanvasRoot("ReviveCanvas");
        ReviveMenu menu = go.AddComponent<ReviveMenu>();
        Txt(go, "Question", "ReviveQuestion");
        Fill(menu, "_priceText", Txt(go, "Price"), "_payButton", Btn(go, "Pay", menu.OnClickPay, "Revive"),
            "_videoButton", Btn(go, "Video", menu.OnClickVideo, "Watch"), "_cancelButton", Btn(go, "Cancel", menu.OnClickCancel, "Cancel"));
        return go;
    }

    /// <summary>The results. The "Start" clip counts the objectives and coins up, an unlock shows
    /// the new archer and the next button, and the "Retry" clip ends by restarting.</summary>
    static GameObject EndScreenCanvas(Canvas shopCanvas)
    {
        GameObject go = CanvasRoot("EndScreen");
        go.AddComponent<GraphicRaycaster>();
        Clips(go, ("Start", 0.3f, "ShowObjectiveCount", null), ("Start", 0.6f, "ShowOneObjective", 0), ("Start", 0.9f, "ShowOneObjective", 1),
            ("Start", 1.2f, "ShowOneObjective", 2), ("Start", 1.5f, "StartCoinUpdateText", null), ("Start", 2f, "HighlightRetryButton", null),
            ("Start", 2f, "SaveInCloud", null), ("playerUnlocked", 2.5f, "VikingUnlockedAppear", null), ("playerUnlocked", 3f, "ShowNextButton", null),
            ("Retry", 0.1f, "HideOneObjective", 0), ("Retry", 0.1f, "HideOneObjective", 1), ("Retry", 0.1f, "HideOneObjective", 2),
            ("Retry", 0.5f, "RetryAnimationEnd", null));
        EndScreen end = go.AddComponent<EndScreen>();
        GameObject popUp = Ui("PopUpVideoReward", go);
        popUp.SetActive(false);
        Btn(popUp, "Ok", end.OnPopUpRewardHide, "Ok");
        Animator info = PopUp(go, "InfoPopUp");
        Btn(go, "Next", end.OnClickNextButton, "Next");
        Fill(end, "popUpVideoRewardAnimator", popUp.AddComponent<Animator>(),
            "leaderboardButton", Btn(go, "Leaderboard", end.OnClickLeaderBoard), "retryButton", Btn(go, "Retry", end.OnClickRestart, "Retry"),
            "quitButton", Btn(go, "Quit", null, "Quit"),
            "shopButton", Btn(go, "Shop", end.OnClickShop, "Shop"), "doublerCoinButton", Btn(go, "Doubler", end.OnClickDoublerCoinButton),
            "currentScoreText", Txt(go, "Score"), "bestScoreText", Txt(go, "Best"), "gainedCoinText", Txt(go, "GainedCoin"),
            "killsCount", Txt(go, "Kills"), "headCount", Txt(go, "Heads"), "specialCount", Txt(go, "Specials"),
            "distanceCount", Txt(go, "Distance"), "comboCount", Txt(go, "Combo"), "killsBestCount", Txt(go, "KillsBest"),
            "headBestCount", Txt(go, "HeadsBest"), "specialBestCount", Txt(go, "SpecialsBest"), "distanceBestCount", Txt(go, "DistanceBest"),
            "comboBestCount", Txt(go, "ComboBest"), "_shopUICanvas", shopCanvas, "_objectiveList", Slots(go, false),
            "VikingStone", Img(go, "VikingStone"), "stoneTextures", Enumerable.Range(0, 4).Select(i => Blank()).ToList(),
            "_infoPopUpAnimator", info, "_infoPopupText", Txt(info.gameObject, "Text"));
        return go;
    }

    static GameObject ShopMenu()
    {
        GameObject go = CanvasRoot("ShopMenu");
        Clips(go, ("Hide", 0.3f, "LaunchMenuAnimationEvent", null), ("Hide", 0.5f, "DesableGameObject", null));
        MenuShop shop = go.AddComponent<MenuShop>();
        GameObject cards = Ui("Cards", go);
        shop.backButton = Btn(go, "Back", shop.OnClickBackButton, "Back");
        Animator confirm = PopUp(go, "ConfirmPopUp");
        shop.popUpIcon = Img(confirm.gameObject, "Icon");
        Button yes = Btn(confirm.gameObject, "Yes", shop.ConfirmBuy, "Yes");
        Btn(confirm.gameObject, "No", () => confirm.SetTrigger("Hide"), "No");
        Animator info = PopUp(go, "InfoPopUp");
        Text infoText = Txt(info.gameObject, "Text");
        Button ok = Btn(info.gameObject, "Ok", shop.OnClickOk, "Ok");
        List<MenuShop.ShopArticle> articles = new[]
        {
            (MenuShop.ShopArticleType.TntUpgrade, "TntUpgrade"), (MenuShop.ShopArticleType.TripleUpgrade, "TripleUpgrade"),
            (MenuShop.ShopArticleType.RewardedVideo, "FreeCoins"), (MenuShop.ShopArticleType.CoinDoubler, "CoinDoubler"),
            (MenuShop.ShopArticleType.AdsRemover, "AdsRemover"), (MenuShop.ShopArticleType.BronzePack, "BronzePack"),
            (MenuShop.ShopArticleType.SilverPack, "SilverPack"), (MenuShop.ShopArticleType.GoldPack, "GoldPack"),
        }.Select(a => new MenuShop.ShopArticle { type = a.Item1, iconSprite = Blank(), titleKey = a.Item2, descriptionKey = a.Item2 + "Description", available = true }).ToList();
        Fill(shop, "_cardShopPrefab", shopCard, "_cardShopContainer", cards.transform, "_articles", articles, "_confirmPopUpAnimator", confirm,
            "_infoPopUpAnimator", info, "_infoPopupText", infoText, "_yesButton", yes, "_okButton", ok);
        return go;
    }

    /// <summary>The host names the cards the shop instantiates after their article, so that a
    /// player's click can name one ("ShopMenu/Cards/TntUpgrade").</summary>
    static void NameShopCards()
    {
        foreach (Transform card in MenuShop.Instance.transform.Find("Cards"))
        {
            card.name = card.Find("Title").GetComponent<TranslationByKey>().key;
        }
    }

    static GameObject OptionsMenu()
    {
        GameObject go = CanvasRoot("OptionsMenu");
        Clips(go, ("Hide", 0.3f, "LaunchMenuAnimationEvent", null), ("Hide", 0.5f, "DesableGameObject", null));
        MenuOptions options = go.AddComponent<MenuOptions>();
        GameObject list = Ui("List", go);
        ScrollOnSelectMenu scroll = list.AddComponent<ScrollOnSelectMenu>();
        // Music and Sound start on, as the editor's toggles do, so that a saved "off" reaches the mixer.
        Toggle music = Item(Tgl(list, "Music", "Music", true), () => options.OnClickMusic());
        Toggle sfx = Item(Tgl(list, "Sound", "Sound", true), () => options.OnClickSFX());
        Toggle tutorial = Item(Tgl(list, "Tutorial", "ReplayTutorial"), () => options.OnClickTutorial());
        Toggle invertTap = Item(Tgl(list, "InvertTapArea", "InvertTapArea"), () => options.OnToggleInverTapAreas());
        Toggle invertShoot = Item(Tgl(list, "InvertShootDirection", "InvertShootDirection"), () => options.OnToggleInverShootDirection());
        Toggle helper = Item(Tgl(list, "ShootHelper", "ShootHelper"), () => options.OnToggleDisplyShootHelper());
        Toggle haptic = Item(Tgl(list, "Haptics", "Haptics"), () => options.OnClickHaptic());
        Toggle cloud = Item(Tgl(list, "iCloudSync", "iCloudSync"), () => options.OnClickICloundSync());
        Button clear = Item(Btn(list, "ClearData", options.OnClickClearData, "ClearData"));
        Button rate = Item(Btn(list, "Rate", options.OnCLickRateThisGame, "RateThisGame"));
        Button restore = Item(Btn(list, "Restore", options.OnClickRestorePurchase, "RestorePurchases"));
        restore.onClick.AddListener(() => PurchaseManager.Instance.RestorePurchases());
        Button back = Btn(go, "Back", options.OnClickBackButton, "Back");
        Fill(scroll, "minHeight", 100f, "maxHeight", 600f, "backButton", back);
        Animator confirm = PopUp(go, "ConfirmPopUp");
        Txt(confirm.gameObject, "Text", "ClearDataConfirm");
        Button yes = Btn(confirm.gameObject, "Yes", options.ConfirmClearData, "Yes");
        Btn(confirm.gameObject, "No", () => confirm.SetTrigger("Hide"), "No");
        Animator info = PopUp(go, "InfoPopUp");
        Text infoText = Txt(info.gameObject, "Text");
        Button ok = Btn(info.gameObject, "Ok", options.OnClickOk, "Ok");
        Fill(options, "_audioMixer", new AudioMixer(), "_musicToggle", music, "_sfxToggle", sfx, "_tutorialToggle", tutorial,
            "_iCloudToggle", cloud, "_hapticToggle", haptic, "_invertTapAreaToggle", invertTap, "_invertShootDirectionToggle", invertShoot,
            "_displayShootHelperToggle", helper, "_clearData", clear, "_rateButton", rate, "_restoreButton", restore, "_backButton", back,
            "_confirmPopUpAnimator", confirm, "_infoPopUpAnimator", info, "_yesButton", yes, "_infoPopUpText", infoText, "_okButton", ok);
        return go;
    }

    /// <summary>An entry of the options' scrolling list.</summary>
    static T Item<T>(T control, UnityAction onChange = null) where T : Selectable
    {
        control.gameObject.AddComponent<ButtonScrollOnSelected>();
        control.gameObject.AddComponent<LayoutElement>().preferredHeight = 100f;
        if (control is Toggle toggle)
        {
            toggle.onValueChanged.AddListener(isOn => onChange());
        }
        return control;
    }

    // ---- UI helpers ----

    static GameObject CanvasRoot(string name)
    {
        GameObject go = Ui(name);
        go.AddComponent<Canvas>();
        return go;
    }

    static Text Txt(GameObject parent, string name, string key = null)
    {
        Text text = Ui(name, parent).AddComponent<Text>();
        if (key != null)
        {
            text.gameObject.AddComponent<TranslationByKey>().key = key;
        }
        return text;
    }

    static Button Btn(GameObject parent, string name, UnityAction onClick, string key = null)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        if (key != null)
        {
            Txt(go, "Text", key);
        }
        return button;
    }

    static Toggle Tgl(GameObject parent, string name, string key = null, bool isOn = false)
    {
        GameObject go = Ui(name, parent);
        if (key != null)
        {
            Txt(go, "Label", key);
        }
        Toggle toggle = go.AddComponent<Toggle>();
        toggle.isOn = isOn;
        return toggle;
    }

    static Slider Sld(GameObject parent, string name, float max)
    {
        Slider slider = Ui(name, parent).AddComponent<Slider>();
        slider.wholeNumbers = true;
        slider.maxValue = max;
        return slider;
    }

    static Image Img(GameObject parent, string name) => Ui(name, parent).AddComponent<Image>();

    static RectTransform RectOf(GameObject go) => go.GetComponent<RectTransform>();

    static Animator Anim(GameObject root, string path) => root.transform.Find(path).GetComponent<Animator>();

    static TC Hidden<TC>(TC component) where TC : Component
    {
        component.gameObject.SetActive(false);
        return component;
    }

    static Sprite Blank() => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);

    /// <summary>A pop-up, hidden until shown; its "Hide" clip ends with the object inactive.</summary>
    static Animator PopUp(GameObject parent, string name)
    {
        GameObject go = Ui(name, parent);
        go.SetActive(false);
        go.AddComponent<ActiveFlagClip>();
        return Clips(go, ("Hide", 0.3f, "SetInactive", null));
    }

    /// <summary>The object's Animator (added if missing) with the given clip events.</summary>
    static Animator Clips(GameObject go, params (string key, float length, string method, object arg)[] clips)
    {
        Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
        foreach (var clip in clips)
        {
            Animator.HostAddClipEvent(animator, clip.key, clip.length, clip.method, clip.arg);
        }
        return animator;
    }
}

/// <summary>
/// Stands in for the animation curves of a clip that turn its object off at its end (the pop-ups'
/// "Hide" clips): the clip's event calls SetInactive.
/// </summary>
public class ActiveFlagClip : MonoBehaviour
{
    public void SetInactive()
    {
        gameObject.SetActive(false);
    }
}
