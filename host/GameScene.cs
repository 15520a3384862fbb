// Builds the Game scene (build index 2): world, player, power-ups, chunks from the level layouts, in-game UI.
using System.Collections.Generic;
using System.IO;
using ChunkSystem;
using CoreInput;
using Game;
using Game.Car;
using PowerUps;
using PowerUps.Magnet;
using UI;
using Unity.Entities;
using UnityEngine;
using UnityEngine.UI;
using static Ui;

/// <summary>
/// Besides building the scene, it keeps ChunkParent in a static, which outlives the scene. Program
/// compares it by reference after each frame and restarts its chunk count when a new Game scene
/// replaces it.
/// </summary>
static class GameScene
{
    /// <summary>Where ChunkGenerator puts its chunks; Program counts the chunks that pass.</summary>
    public static Transform ChunkParent;

    /// <summary>
    /// Order: prefab holder, camera, sky and clouds, the world generator and its world asset, game
    /// manager and session, the player, the canvas and power-ups, parallax scenery, the chunk
    /// generator, the in-game UI and popups, and last the start trigger that begins the run.
    /// </summary>
    public static void Build()
    {
        // A single parent for every template object made here: coin, items, obstacles, animals,
        // cars, level chunks, scenery strips and the leaderboard row.
        var prefabs = Holder();
        var camera = Obj("Main Camera", null, true, "MainCamera").At(0, -9.1f, 0).AddComponent<Camera>();
        // Program's screen report prints Camera.main.fieldOfView, so a change from this 60 shows
        // up there.
        camera.fieldOfView = 60;
        var sky = Obj("Sky", null, true, "Background").At(0, 4.5f, 0).AddComponent<SpriteRenderer>();
        // The 5 by 3.75 scale keeps a 4:3 shape, the same ratio as the 1024 by 768 sprite passed
        // to WorldData below.
        sky.transform.localScale = new Vector3(5, 3.75f, 1);
        var clouds = Obj("Clouds").AddComponent<CloudsController>();
        clouds.Clouds = Obj("CloudLayer", clouds.transform).transform;

        var world = Obj("WorldGenerator").AddComponent<WorldGenerator>();
        world.BackgroundSky = sky;
        world.Ground = Obj("Ground").AddComponent<MeshRenderer>();
        world.World = BuildWorld(prefabs);

        var game = Obj("GameManager").AddComponent<GameManager>();
        var session = Obj("Session").AddComponent<Session>();
        BuildPlayer(prefabs);

        var canvas = UiObj("Canvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScalerController>(); // with the CanvasScaler it requires
        var powerUps = Obj("PowerUpManager").AddComponent<PowerUpManager>();
        // All three power-ups last 10 seconds and cost 100, the fixed price set in PowerUp.
        powerUps.HulkData = PowerUp(PowerUpId.Hulk, "Hulk", 10);
        powerUps.MagnetData = PowerUp(PowerUpId.Magnet, "Magnet", 10);
        powerUps.AirplaneData = PowerUp(PowerUpId.Airplane, "Airplane", 10);
        // One image is both IndicationUI's Image and the host of its Animator. Program reads
        // Indication.Percents and the animator's "open" flag.
        var indication = Img("PowerUpIndicator", canvas.transform);
        powerUps.Indication = indication.gameObject.AddComponent<IndicationUI>();
        powerUps.Indication.Indication = indication;
        powerUps.Indication.AnimationController = indication.gameObject.AddComponent<Animator>();

        var parallax = Obj("ParallaxContainer").AddComponent<ParallaxContainer>();
        parallax.ParallaxParent = Obj("Parallax", parallax.transform).transform;
        // Hills strips put their points 12 and 14 to each side with divider 4. The roadside strips
        // below sit at 4 and 5 with divider 1.
        parallax.Chunks = new List<ParallaxChunk> { Scenery("Hills1", prefabs, 12, 4), Scenery("Hills2", prefabs, 14, 4) };

        var generator = Obj("ChunkGenerator").AddComponent<ChunkGenerator>();
        // Also stored in the static, so Program can count the chunks under it after every frame.
        ChunkParent = generator.ChunkParent = Obj("Chunks").transform;
        // Both curves are created with no keys.
        generator.Hardness = new AnimationCurve();
        generator.Indexes = new AnimationCurve();
        generator.EnvironmentChunk = new List<ParallaxChunk> { Scenery("Roadside1", prefabs, 4, 1), Scenery("Roadside2", prefabs, 5, 1) };
        BuildChunks(generator, prefabs);

        var ui = UiObj("GameUI", canvas.transform).AddComponent<GameUI>();
        ui.ThisSession = session;
        ui.Score = Label("Score", ui.transform);
        ui.Coins = Label("Coins", ui.transform);
        BuildOpponent(canvas.transform);
        var tutorial = UiObj("TutorialUI", canvas.transform).AddComponent<TutorialUI>();
        tutorial.Helper = UiObj("TutorialHand", tutorial.transform).AddComponent<Animator>();
        // The score popup gets its own copy of the leaderboard row template, built under this
        // scene's prefab holder by the Menu scene's FriendRow.
        BuildPopups(canvas.transform, session, game, MenuScene.FriendRow(prefabs));

        // The intro animation ends with an event that calls StartTrigger.StartGame.
        var start = Obj("StartTrigger");
        start.AddComponent<Animator>();
        start.AddComponent<StartTrigger>();
        // IntroClip waits 0.5 seconds and then calls StartGame itself, so the run begins about
        // half a second after the scene is built.
        start.AddComponent<IntroClip>().Length = 0.5f;
    }

    /// <summary>
    /// Makes one power-up asset. The name serves as both title and description, the icon is a 128
    /// by 128 sprite from Spr, and only the id and duration vary between calls.
    /// </summary>
    static PowerUpData PowerUp(PowerUpId id, string name, int seconds)
    {
        var data = ScriptableObject.CreateInstance<PowerUpData>();
        data.ID = id;
        data.TitleName = name;
        data.Description = name;
        data.Icon = Spr(128, 128);
        data.ExpirationTime = seconds;
        data.Price = 100;
        return data;
    }

    /// <summary>
    /// The player starts 0.25 above the origin with gravity off.
    /// </summary>
    static void BuildPlayer(Transform prefabs)
    {
        var player = Obj("Player").At(0, 0.25f, 0);
        var controller = player.AddComponent<PlayerController>();
        // No Rigidbody is added here; it must arrive with PlayerController, so adding
        // PlayerController later would leave body null at this line.
        var body = player.GetComponent<Rigidbody>();
        body.useGravity = false;
        var box = player.AddComponent<BoxCollider>();
        // A unit tall from the road up (centre 0.25 above the origin, see BoxColliderSizes): grown five
        // times and raised to 2 by the hulk, it still reaches the obstacles it knocks away.
        box.size = new Vector3(0.9f, 1f, 1.8f);
        player.AddComponent<SwipeManager>();
        player.AddComponent<InputController>();
        player.AddComponent<HulkPowerUp>();
        var magnet = player.AddComponent<MagnetPowerUp>();
        var airplane = player.AddComponent<AirplanePowerUp>();

        // Three equal centres, like the three cars built below, and each lifts the collider centre
        // by 0.25.
        controller.BoxColliderSizes = new[] { new Vector3(0, 0.25f, 0), new Vector3(0, 0.25f, 0), new Vector3(0, 0.25f, 0) };
        var car = Obj("Car", player.transform);
        controller.Car = car;
        var garage = ScriptableObject.CreateInstance<Garage>();
        var cars = new GameObject[3];
        // Each car template is an object under the prefab holder with a Body child carrying a
        // MeshRenderer. CarsData wraps the three, Garage.ParseData reads them, and the CarSelector
        // on the Car child gets that garage.
        for (var i = 0; i < cars.Length; i++)
        {
            cars[i] = Obj("Car" + (i + 1), prefabs);
            Obj("Body", cars[i].transform).AddComponent<MeshRenderer>();
        }
        garage.ParseData(new CarsData(cars));
        car.AddComponent<CarSelector>().Garage = garage;
        controller.Shadow = Obj("Shadow", player.transform).transform;
        controller.CollectTransform = Obj("CollectPoint", player.transform).transform;
        controller.CrashParticle = Particles("CrashParticle", player.transform);
        controller.CollectEffect = Particles("CollectEffect", prefabs);

        // Starts inactive. Its 4 by 3 by 6 box takes the same true flag that coins, items and
        // zones pass to Box, unlike the solid boxes of obstacles.
        var trigger = Obj("MagnetTrigger", player.transform, false);
        trigger.AddComponent<MagnetTrigger>();
        Box(trigger, new Vector3(4, 3, 6), true);
        magnet._magnetTrigger = trigger;
        magnet.Maping = ScriptableObject.CreateInstance<MagnetPositionMapping>();
        // Three magnet positions, each a little higher and further forward: y goes 0.6, 0.7, 0.8
        // and z goes 0.8, 0.9, 1.
        magnet.Maping.Positions = new[] { new Vector3(0, 0.6f, 0.8f), new Vector3(0, 0.7f, 0.9f), new Vector3(0, 0.8f, 1f) };
        // A private [SerializeField]: set the way the scene file would set it.
        typeof(MagnetPowerUp).GetField("_magnetObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(magnet, Obj("Magnet", player.transform));

        // The airplane starts inactive, and its only effect is a particle trail under it.
        airplane.Airplane = Obj("Airplane", player.transform, false);
        airplane.Effects = new[] { Particles("AirplaneTrail", airplane.Airplane.transform) };
        airplane.Mapping = ScriptableObject.CreateInstance<AirplaneWingsScaleMapping>();
        // Three wing scales that widen x by 0 %, 10 % and 20 %.
        airplane.Mapping.Scales = new[] { Vector3.one, new Vector3(1.1f, 1, 1), new Vector3(1.2f, 1, 1) };
        // Over curve time 0 to 1 the fall takes y from 2.5 down to 0.25, the player's own start
        // height, and tilts x from 0 to -30 degrees, while z stays 0.
        airplane.FallYPosition = new AnimationCurve(new Keyframe(0, 2.5f), new Keyframe(1, 0.25f));
        airplane.FallXRotation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, -30));
        airplane.FallZRotation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
    }

    /// <summary>The world asset: coin, three power-up items, obstacles, cow, pig and bird, scenery.</summary>
    static GameWorld BuildWorld(Transform prefabs)
    {
        // The coin is tagged Coin, has a flat 0.6 by 0.6 by 0.2 box with the true flag, and
        // carries both the magnet pull and the rotator.
        var coin = Obj("Coin", prefabs, true, "Coin");
        Box(coin, new Vector3(0.6f, 0.6f, 0.2f), true);
        coin.AddComponent<CoinMagnet>();
        coin.AddComponent<CoinRotator>();
        // Each item is tagged by its kind. WorldData receives them in this order: magnet, hulk,
        // airplane.
        var items = new[] { Item("MagnetItem", "Magnet_Item", prefabs), Item("HulkItem", "Hulk_Item", prefabs), Item("AirplaneItem", "Airplane_Item", prefabs) };
        var obstacles = new[] { Obstacle("Barrier", prefabs), Obstacle("Rock", prefabs), Obstacle("Truck", prefabs) };

        // Cow, pig and bird are built as obstacles (tag Obstacle, solid box, flying effect) with a
        // behaviour added on top. They reach WorldData as their own array, apart from the three
        // plain obstacles.
        var cow = Obstacle("Cow", prefabs);
        cow.AddComponent<CowBehaviour>();
        var pig = Obstacle("Pig", prefabs);
        var pigBehaviour = pig.AddComponent<PigBehaviour>();
        pigBehaviour.PigTransform = Obj("PigBody", pig.transform).transform;
        pigBehaviour.Dirt = Obj("Dirt", pig.transform);
        // The pig does not swing on x, swings ±15 degrees on y and ±5 on z.
        pigBehaviour.X_Rotation = Wobble(0);
        pigBehaviour.Y_Rotation = Wobble(15);
        pigBehaviour.Z_Rotation = Wobble(5);
        var bird = Obstacle("Bird", prefabs);
        bird.AddComponent<BirdBehaviour>();

        var scenery = new[] { Obj("Tree", prefabs), Obj("Bush", prefabs), Obj("House", prefabs) };
        var world = ScriptableObject.CreateInstance<GameWorld>();
        world.ParseData(new WorldData(coin, items, obstacles, new[] { cow, pig, bird }, scenery,
            Spr(1024, 768), new Material("Road"), new Material("Earth")));
        return world;
    }

    static AnimationCurve Wobble(float degrees)
    {
        // Keys at -d, +d and -d over times 0, 0.5 and 1, and PingPong keeps the swing going past
        // time 1. Wobble(15) swings -15 to 15 and back once per unit of time; Wobble(0) is flat.
        return new AnimationCurve(new Keyframe(0, -degrees), new Keyframe(0.5f, degrees), new Keyframe(1, -degrees)) { postWrapMode = WrapMode.PingPong };
    }

    static GameObject Item(string name, string tag, Transform prefabs)
    {
        var item = Obj(name, prefabs, true, tag);
        // The centre is set to zero after Box, so the unit box sits on the item whatever centre
        // Box gave it.
        Box(item, Vector3.one, true).center = Vector3.zero;
        return item;
    }

    static GameObject Obstacle(string name, Transform prefabs)
    {
        // Each obstacle gets a Model child with a MeshRenderer, a unit box without the true flag,
        // and an ObstacleFlyingEffect.
        var obstacle = Obj(name, prefabs, true, "Obstacle");
        Obj(name + "Model", obstacle.transform).AddComponent<MeshRenderer>();
        Box(obstacle, Vector3.one);
        obstacle.AddComponent<ObstacleFlyingEffect>();
        return obstacle;
    }

    /// <summary>A scenery strip: points on both sides of the road where ParallaxChunk puts scenery.</summary>
    static ParallaxChunk Scenery(string name, Transform prefabs, float side, float divider)
    {
        // Both the Hills and the Roadside lists use these strips.
        var strip = Obj(name, prefabs).AddComponent<ParallaxChunk>();
        strip.Divider = divider;
        var points = new List<Transform>();
        // z runs -20, -10, 0, 10, 20, giving five rows and ten points, ordered left then right in
        // each row. For Hills1 that is Left-20 at (-12, 0, -20) through Right20 at (12, 0, 20).
        for (var z = -20; z <= 20; z += 10)
        {
            points.Add(Obj("Left" + z, strip.transform).At(-side, 0, z).transform);
            points.Add(Obj("Right" + z, strip.transform).At(side, 0, z).transform);
        }
        strip.EnvironmentPoints = points.ToArray();
        return strip;
    }

    /// <summary>
    /// Chunk prefabs from the level layouts that ship with the game (a bundle folder next to the
    /// assembly, read through LevelDataLoader), the tutorial chunk and the TurnOff chunk.
    /// </summary>
    static void BuildChunks(ChunkGenerator generator, Transform prefabs)
    {
        // The bundle is the "Levels" path next to the assembly that holds Chunk, opened once and
        // shared by every loader below.
        var folder = Path.Combine(Path.GetDirectoryName(typeof(Chunk).Assembly.Location), "Levels");
        var bundle = AssetBundle.LoadFromFile(folder);
        generator.Chunks = new List<ChunkData>();
        LevelData level;
        // Tries Level1, Level2 and on until the loader returns null, so the bundle decides the
        // count. A gap stops the loop: with Level1 to Level3 and Level5, Level5 is never read.
        for (var i = 1; (level = new LevelDataLoader(bundle, "Level" + i).GetLevelData()) != null; i++)
            generator.Chunks.Add(new ChunkData { ChunkObject = LevelChunk("Level" + i, level, prefabs), Level = level.Level });

        // The tutorial comes from the same bundle and is built like a level chunk, with the
        // Tutorial component added on top.
        var tutorial = LevelChunk("TutorialChunk", new LevelDataLoader(bundle, "Tutorial").GetLevelData(), prefabs);
        tutorial.AddComponent<Tutorial>();
        // Chunk z runs from -25 to 25; the chunk starts 17.5 ahead of the car. Step 1 asks for a left
        // move (a danger zone makes it if the player does not), step 2 for a right one, then it ends.
        // Step 2 asks only once the centre obstacle (z -12) is behind the car, and its danger zone
        // comes while the left one (z -7) is still far enough ahead to leave that lane.
        Zone("Step1", "Tutorial_Zone", tutorial, -16f);
        Zone("Danger1", "DangerZone", tutorial, -14.5f);
        Zone("Step2", "Tutorial_Zone", tutorial, -9.4f);
        Zone("Danger2", "DangerZone", tutorial, -8.1f);
        Zone("Finish", "Tutorial_Zone", tutorial, -7.5f);
        // The tutorial is kept apart from Chunks in its own ChunkData, with Hardness.None as its
        // level.
        generator.TutorialChunk = new ChunkData { ChunkObject = tutorial, Level = Hardness.None };

        // The TurnOff chunk has no ChunkFiller or layout, only a road and one TurnOff zone at z
        // -24, a unit inside the -25 end.
        var turnOff = Obj("TurnOffChunk", prefabs);
        turnOff.AddComponent<GameObjectEntity>();
        Obj("Road", turnOff.transform).AddComponent<MeshRenderer>();
        Zone("TurnOffZone", "TurnOff", turnOff, -24f);
        generator.TurnOffChunks = new[] { turnOff };
    }

    static GameObject LevelChunk(string name, LevelData level, Transform prefabs)
    {
        var chunk = Obj(name, prefabs);
        // ChunkFiller first: Chunk.Awake calls ChunkFiller.Generate, which needs ChunkFiller.Awake's statics.
        var filler = chunk.AddComponent<ChunkFiller>();
        // The road renderer is a child, so the filler and the road belong to one chunk.
        filler.Road = Obj("Road", chunk.transform).AddComponent<MeshRenderer>();
        // Every level chunk gets the same 3 to 5 range.
        filler.CoinsCountRange = new Vector2(3, 5);
        // The layout's grid items go straight from LevelData into the Chunk.
        chunk.AddComponent<Chunk>().GridItems = level.GridItems;
        // Program counts chunk children that carry GameObjectEntity, so a chunk without it never
        // enters the count.
        chunk.AddComponent<GameObjectEntity>();
        return chunk;
    }

    static void Zone(string name, string tag, GameObject chunk, float z)
    {
        // A slab 5 wide, 6 high and 0.5 deep across the road at the given z, with the true flag;
        // the tag tells which kind of zone it is.
        Box(Obj(name, chunk.transform, true, tag).At(0, 0, z), new Vector3(5, 6, 0.5f), true);
    }

    static void BuildOpponent(Transform canvas)
    {
        var opponent = UiObj("Opponent", canvas).AddComponent<Opponent>();
        opponent.MovePlatform = (RectTransform)UiObj("OpponentPlatform", opponent.transform).transform;
        // The rival's data panel starts inactive. Program still prints its score while the panel
        // is hidden.
        opponent.Data = UiObj("OpponentData", opponent.MovePlatform, false);
        opponent.PlayerImage = UiObj("OpponentPicture", opponent.Data.transform).AddComponent<RawImage>();
        opponent.Score = Label("OpponentScore", opponent.Data.transform);
        opponent.StartPos = new Vector3(0, 0, 7.35f);
    }

    static void BuildPopups(Transform canvas, Session session, GameManager game, FriendUI row)
    {
        var manager = UiObj("PopupInGameManager", canvas).AddComponent<PopupInGameManager>();
        manager.ThisSession = session;
        // Tapping the backdrop calls the manager's HideViaBg.
        manager.Background = Backdrop("InGamePopupBackground", manager.transform, manager.HideViaBg);

        var save = Popup("SavePopUp", manager.transform);
        manager.SavePopup = save;
        // The revive logic sits on the SavePopUp object that the manager holds as SavePopup.
        var revive = save.AddComponent<SavePopup>();
        revive.CurrentSession = session;
        Label("ReviveTitle", save.transform, "", "revive");
        revive.TimerText = Label("ReviveTimer", save.transform);
        // SavePopup adds the listeners of both buttons itself.
        revive.Button = Btn("ReviveButton", save.transform);
        revive.Price = Label("RevivePrice", revive.Button.transform);
        // The free revive is a second button beside the paid one, with the label key "free".
        revive.FreeButton = Btn("FreeReviveButton", save.transform, "free");

        var scoreGo = Popup("ScorePopup", manager.transform);
        manager.ScorePopup = scoreGo;
        var score = scoreGo.AddComponent<ScorePopup>();
        Label("FinalScoreLabel", scoreGo.transform, "", "score");
        score.ScoreResult = Label("FinalScore", scoreGo.transform);
        // The score text carries its own Animator, which ScorePopup holds as Blink.
        score.Blink = score.ScoreResult.gameObject.AddComponent<Animator>();
        Label("TotalCoinsLabel", scoreGo.transform, "", "coins");
        score.TotalCoins = Label("TotalCoins", scoreGo.transform);
        // ScorePopup is given the row template's object and a parent for the friend rows, plus a
        // no-connection panel that starts inactive.
        score.FriendsUI = row.gameObject;
        score.FriendUIParent = (RectTransform)UiObj("ScoreFriends", scoreGo.transform).transform;
        score.NoConnection = UiObj("ScoreNoConnection", scoreGo.transform, false);
        Label("ScoreNoConnectionLabel", score.NoConnection.transform, "", "no_connection");
        Btn("ScoreConnectFacebook", score.NoConnection.transform, "connect_facebook", score.ConnectFacebook);
        Btn("ScoreInviteFriends", scoreGo.transform, "invite", score.InviteFriends);
        // Restart and menu call the GameManager made in Build.
        Btn("RestartButton", scoreGo.transform, "restart", game.Restart);
        Btn("MenuButton", scoreGo.transform, "menu", game.LoadMenu);
    }
}

/// <summary>Stands in for the StartTrigger's intro clip: when it has played, its event calls StartGame.</summary>
class IntroClip : MonoBehaviour
{
    /// <summary>
    /// Seconds to wait before StartGame; set to 0.5 by GameScene.
    /// </summary>
    public float Length;
    private float _time;

    /// <summary>
    /// Adds each frame's deltaTime until it reaches Length. It then disables itself before calling
    /// StartGame, so StartGame runs once even if it throws. At the 60 frames a second that
    /// Program's wait assumes, that is around the 30th frame.
    /// </summary>
    private void Update()
    {
        _time += Time.deltaTime;
        if (_time < Length) return;
        enabled = false;
        GetComponent<StartTrigger>().StartGame();
    }
}
