using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene and prefabs as the Unity editor would hold them, built in code with blank
/// placeholder art: one object for each manager, the UI panels and popups, the skins, the
/// prefabs and a few viruses, every public field wired to the object it names.
/// </summary>
public static class Scene
{
    public const int VeteranSkinCount = 20;

    static Dictionary<string, GameObject> objects;

    public static GameObject Find(string name)
    {
        string[] tile = name.Split('/');
        if (tile.Length == 2 && int.TryParse(tile[1], out int number))
        {
            List<SkinGridItem> items = tile[0] == "premium" ? SkinManager.instance.premiumSkinItems : SkinManager.instance.veteranSkinItems;
            return number >= 1 && number <= items.Count ? items[number - 1].gameObject : null;
        }
        return objects.TryGetValue(name, out GameObject go) ? go : null;
    }

    public static T Find<T>(string name) { return Find(name).GetComponent<T>(); }

    public static void Load(bool pressOnlyFire = false)
    {
        objects = new Dictionary<string, GameObject>();

        Camera camera = Add<Camera>("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.orthographicSize = 9;

        // Prefabs
        GameObject car = Engine.Prefab("Car");
        car.tag = "car";
        Rigidbody2D carBody = car.AddComponent<Rigidbody2D>();
        carBody.mass = 100;
        carBody.drag = 5;
        car.AddComponent<SpriteRenderer>();
        car.AddComponent<LineRenderer>();
        car.AddComponent<Animation>();
        car.AddComponent<CircleCollider2D>();

        GameObject ball = Engine.Prefab("Ball");
        ball.tag = "ball";
        Rigidbody2D ballBody = ball.AddComponent<Rigidbody2D>();
        ballBody.drag = 1;
        ball.AddComponent<DistanceJoint2D>().distance = 4.5f;
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<Animation>();
        ball.AddComponent<CircleCollider2D>();

        GameObject nameText = Engine.Prefab("NameText");
        nameText.AddComponent<Text>();
        GameObject food = Engine.Prefab("Food");
        food.AddComponent<SpriteRenderer>().sprite = Art("food");
        GameObject pellet = Engine.Prefab("Pellet");
        pellet.AddComponent<SpriteRenderer>();

        GameObject tile = Engine.Prefab("SkinTile");
        SkinGridItem item = tile.AddComponent<SkinGridItem>();
        item.coinTxt = Label("Cost", tile);
        item.levelTxt = Label("Level", tile);
        item.useBtn = Label("Select", tile, "Use").gameObject;
        item.cancelBtn = Label("Cancel", tile, "Cancel").gameObject;
        item.buyBtn = Label("Buy", tile, "Buy").gameObject;
        item.lockedBtn = Label("Locked", tile, "Locked").gameObject;
        item.car = Add<Image>("Car", tile);
        item.rope = Add<Image>("Rope", tile);
        item.flail = Add<Image>("Flail", tile);

        // UI
        GameObject canvas = Add("Canvas");
        GameObject menu = Add("MainMenu", canvas);
        GameObject inGame = Add("InGame", canvas, false);
        GameObject coinInterface = Add("CoinInterface", canvas);
        GameObject shop = Add("SkinShop", canvas, false);
        GameObject coinBuyPanel = Add("CoinBuyPanel", canvas, false);
        GameObject statistics = Add("StatisticsPopUp", canvas, false);
        GameObject doubleXp = Add("DoubleXpPopUp", canvas, false);
        GameObject levelReached = Add("LevelReachedPopUp", canvas, false);
        GameObject xpBar = Add("XpBar", menu);

        GUiManager gui = Add<GUiManager>("GUiManager");
        gui.mainMenuPanel = menu;
        gui.InGameMenuPanel = inGame;
        gui.scoreInGameTxt = Label("Score", inGame);
        gui.higheScoreEndGameTxt = Label("BestScore", menu);
        gui.throwBallTxt = Label("ThrowBall", inGame, "Tap to throw the ball").gameObject;
        gui.holdBolTxt = Label("HoldBall", inGame, "Hold to pull the ball back", false).gameObject;
        gui.videoBtn = Label("VideoButton", menu, "Free video", false).gameObject;
        gui.statisticsPopUp = statistics;
        gui.eatenMass = Label("EatenMass", statistics);
        gui.eatenEnemy = Label("Kills", statistics);
        gui.survivalTime = Label("SurvivalTime", statistics);
        gui.scoreInMenu = Label("StatScore", statistics);
        gui.doubleXpPopup = doubleXp;
        gui.earnedXPTxtOnDoublePopup = Label("EarnedXp", doubleXp);
        gui.yesDoubleXpTxt = Label("YesDoubleXp", doubleXp);
        gui.noDoubleXpTxt = Label("NoDoubleXp", doubleXp);
        gui.earnedXpAnimGo = Add("EarnedXpAnim", menu, false);
        gui.earnedXpAnimText = Label("EarnedXpAnimText", gui.earnedXpAnimGo);
        gui.currentInterXpText = Label("Xp", xpBar);
        gui.nextXpLevelText = Label("XpLimit", xpBar);
        gui.currentXpLevelText = Label("XpLevel", xpBar);
        gui.currentInterXpProgresImage = Add<Image>("XpFill", xpBar);
        gui.killNotifBg = Add("KillNotice", canvas, false);
        gui.killNotif = Label("KillNoticeText", gui.killNotifBg);
        gui.coinBuyPanel = coinBuyPanel;
        gui.selectedSkinImageOnMenu = Add<Image>("SelectedSkin", menu);
        gui.coinCountTxt = Label("Coins", coinInterface);
        gui.coinInterface = coinInterface;
        gui.reachedLevelPart = Add("ReachedLevelPart", levelReached);
        gui.earnedSkinPart = Add("EarnedSkinPart", levelReached);
        gui.earnedXpSkinImage = Add<Image>("EarnedSkin", gui.earnedSkinPart);
        gui.nextSkinGos = Add("NextSkin", levelReached);
        gui.nextXPSkinText = Label("NextSkinLevel", gui.nextSkinGos);
        gui.nextXpSkinImage = Add<Image>("NextSkinImage", gui.nextSkinGos);
        gui.newSkinProgresImages = new List<Image>();
        for (int i = 1; i <= 5; i++)
            gui.newSkinProgresImages.Add(Add<Image>("SkinProgress" + i, gui.nextSkinGos));
        gui.closeBtnLevelReached = Label("CloseLevelReached", levelReached, "Close").gameObject;
        gui.popUpxpLevelReached = levelReached;
        gui.reachedXpLevelText = Label("ReachedLevel", levelReached);
        gui.rewordForNewXpLevelText = Label("LevelReward", levelReached);
        gui.coinParticleNewXpLevel = Add<ParticleSystem>("CoinParticleLevel", levelReached);
        gui.coinParticleOnFreeGold = Add<ParticleSystem>("CoinParticleFreeGold", canvas);

        nameScript names = Add<nameScript>("nameScript");
        names.nameField = Add<InputField>("NameField", menu);

        LeaderboardManager leaderboard = Add<LeaderboardManager>("LeaderboardManager");
        leaderboard.leaderList = Label("Leaderboard", inGame);

        MoveJoystick move = Add<MoveJoystick>("MoveJoystick", inGame);
        move.transform.position = new Vector3(150, 150);
        move.movementRange = 100;
        move.buttonBack = Add<RectTransform>("MoveBack", move.gameObject);
        move.buttonKnob = Add<RectTransform>("MoveKnob", move.gameObject);
        move.buttonBack.position = move.buttonKnob.position = move.transform.position;

        FireJoystick fire = Add<FireJoystick>("FireJoystick", inGame);
        fire.transform.position = new Vector3(1770, 150);
        fire.movementRange = 100;
        fire.isJusrPress = pressOnlyFire;
        fire.buttonBack = Add<RectTransform>("FireBack", fire.gameObject);
        fire.buttonKnob = Add<RectTransform>("FireKnob", fire.gameObject);
        fire.buttonBack.position = fire.buttonKnob.position = fire.transform.position;

        InappController inapp = Add<InappController>("InappController");
        inapp.pack1Price = Label("Pack1Price", coinBuyPanel);
        inapp.pack2Price = Label("Pack2Price", coinBuyPanel);
        inapp.pack3Price = Label("Pack3Price", coinBuyPanel);
        inapp.pack4Price = Label("Pack4Price", coinBuyPanel);
        inapp.pack5Price = Label("Pack5Price", coinBuyPanel);
        inapp.pack6Price = Label("Pack6Price", coinBuyPanel);

        // Skins: as many premium skins as primativeCoins has costs.
        SkinManager skins = Add<SkinManager>("SkinManager");
        skins.defaultSkin = MakeSkin("default");
        skins.skins.Add(skins.defaultSkin);
        int premiumCount = (Resources.Load("primativeCoins") as TextAsset).text.Split('\n').Length;
        for (int i = 1; i <= premiumCount; i++)
            skins.skinsPremium.Add(MakeSkin("premium" + i));
        for (int i = 1; i <= VeteranSkinCount; i++)
            skins.skinsVeteran.Add(MakeSkin("veteran" + i));
        skins.skins.AddRange(skins.skinsPremium);
        skins.skins.AddRange(skins.skinsVeteran);
        skins.skinGridPrefab = tile;
        skins.premiumSkinGrid = Add<RectTransform>("PremiumGrid", shop);
        skins.veteranSkinGrid = Add<RectTransform>("VeteranGrid", shop);

        Add<XpManager>("XpManager");

        CollisionSystem collisions = Add<CollisionSystem>("CollisionSystem");
        collisions.eatablePrefab = food;

        PoolManager pool = Add<PoolManager>("PoolManager");
        pool.deadmassPrefab = pellet;

        Add<adController>("adController");

        GameManager game = Add<GameManager>("GameManager");
        game.myCamera = camera;
        game.nameCanvas = Add("NameCanvas").transform;
        game.nameTxtPrefab = nameText;
        game.aiPrefab = car;
        game.trailPrefab = ball;
        game.names = names;
        game.leaderboard = leaderboard;
        game.guiManager = gui;

        float[] virusPlaces = { 30, 30, 70, 30, 30, 70, 70, 70 };
        for (int i = 0; i < virusPlaces.Length; i += 2)
        {
            VirusControl virus = Add<VirusControl>("Virus" + (i / 2 + 1));
            virus.transform.position = new Vector3(virusPlaces[i], virusPlaces[i + 1]);
            virus.gameObject.AddComponent<CircleCollider2D>().radius = 1;
        }

        Engine.LoadScene();
    }

    static GameObject Add(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        objects[name] = go;
        return go;
    }

    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
    {
        GameObject go = Add(name, parent, active);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    static Text Label(string name, GameObject parent, string text = "", bool active = true)
    {
        Text label = Add<Text>(name, parent, active);
        label.text = text;
        return label;
    }

    static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    static Skin MakeSkin(string name)
    {
        return new Skin { car = Art(name + " car"), topuz = Art(name + " ball"), deadMass = Art(name + " pellet"), line = new Texture2D { name = name + " rope" } };
    }
}
