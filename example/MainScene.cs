/*
 * Assembles the whole game scene from code and keeps handles to the pieces callers drive or
 * inspect. Build creates a MainScene and calls BuildAll. BuildAll makes each top-level object
 * through Root, which leaves it inactive and records it, then fills in components and fields
 * section by section: managers, audio, skins, city, creatures, gameplay, camera, web view, then
 * the UI screens and their state listeners. Only after every field is set are the recorded roots
 * activated, so components wake with their references already in place. Screens hang under one
 * shared canvas and listeners under one UILogic root, and both must exist before Screen or
 * Listener is called.
 */
using System.Collections.Generic;
using System.Reflection;
using LormeRel.AI;
using LormeRel.City;
using LormeRel.Collectibles;
using LormeRel.Gameplay;
using LormeRel.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the game's scene in code: every object, field and prefab the scripts look up, with
    /// the values an inspector would hold, and the state logic wired as the scripts' comments say.
    /// The roots are built inactive and activated at the end, as a scene load does.
    /// </summary>
    public class MainScene
    {
        /// <summary>
        /// Handles to the built components, set during BuildAll; they stay null until Build
        /// returns.
        /// </summary>
        public StateManager stateManager;
        public SaveManager saveManager;
        public GameplayManager gameplayManager;
        public BlockManager blockManager;
        public BotManager botManager;
        public Player player;
        public List<Bot> bots = new List<Bot>();
        public Crown crown;
        public SkinManager skinManager;
        public UIReference hud;
        public UIStarWallet wallet;
        public UISkinPanel skinPanel;
        public WebviewManager webviewManager;
        public GetCountryCode countryCode;
        public CheckSubscription subscription;
        public Camera mainCamera;

        /// <summary>
        /// These buttons can also be found by object name, which ButtonObject takes from the name
        /// passed in.
        /// </summary>
        public Button playButton, classicButton, battleButton, soloButton, storeButton, backButton, startButton;
        public Button speedPowerup, sizePowerup, invincibilityPowerup, doubleStarsButton, menuButton;
        public Button checkButton, offerButton;
        public InputField usernameInput;
        public VirtualJoystick joystick;

        /// <summary>
        /// Every object made by Root, in creation order; BuildAll activates them in that same
        /// order.
        /// </summary>
        readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>
        /// Set early in BuildAll, before BuildWebview and every UI section, because Screen parents
        /// to canvas and Listener parents to logic.
        /// </summary>
        Transform canvas;
        Transform logic;

        /// <summary>
        /// Grey is used both for the disabled colour of power-up buttons and for the countdown
        /// backgrounds.
        /// </summary>
        static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f, 1f);
        /// <summary>
        /// The mode colours are reused by the mode buttons, the loading screen and the solo bars.
        /// The loading screen lists them as Classic, Battle, Solo.
        /// </summary>
        static readonly Color ClassicColor = new Color(1f, 0.6f, 0.1f, 1f);
        static readonly Color BattleColor = new Color(0.9f, 0.2f, 0.2f, 1f);
        static readonly Color SoloColor = new Color(0.2f, 0.5f, 1f, 1f);

        /// <summary>
        /// The two URLs feed the subscription check, the region offer pages and the country
        /// look-up; callers can pass their own.
        /// </summary>
        public static MainScene Build(string subscriptionUrl = "http://127.0.0.1:8081/", string countryUrl = "http://127.0.0.1:8082/")
        {
            MainScene scene = new MainScene();
            scene.BuildAll(subscriptionUrl, countryUrl);
            return scene;
        }

        void BuildAll(string subscriptionUrl, string countryUrl)
        {
            // The state and save managers are created first, so they lead the roots list and are
            // activated first.
            stateManager = Root("StateManager").AddComponent<StateManager>();
            saveManager = Root("SaveManager").AddComponent<SaveManager>();
            GameObject analytics = Root("Analytics");
            analytics.AddComponent<AmplitudeManager>();
            analytics.AddComponent<AppsFlyerManager>();
            Root("NotificationsManager").AddComponent<NotificationsManager>();
            BuildAudio();
            BuildSkins();

            // The canvas is the only root built with a RectTransform, since every screen is laid
            // out under it.
            canvas = Root("Canvas", true).transform;
            canvas.gameObject.AddComponent<Canvas>();
            logic = Root("UILogic").transform;

            // The gameplay manager takes the player and crown made by BuildCreatures, and the
            // camera follows that player, so these calls must keep this order.
            BuildCity();
            BuildCreatures();
            BuildGameplayManager();
            BuildCamera();
            BuildWebview(subscriptionUrl, countryUrl);

            // The UI builders add their screens under the canvas in this order, which is also
            // their sibling order there.
            BuildMenu(subscriptionUrl);
            BuildStore();
            BuildLobby();
            BuildLoadingAndCountdown();
            BuildHud();
            BuildGameOverAndSummaries();

            // As a scene load: every field is set, now the objects wake up.
            foreach (GameObject root in roots)
            {
                // Objects made through Node or Panel under a root wake with it. Prefab objects are
                // not roots; Prefab activated them earlier.
                root.SetActive(true);
            }
        }

        #region Managers, audio, skins

        void BuildAudio()
        {
            GameObject go = Root("AudioManager");
            AudioManager audio = go.AddComponent<AudioManager>();
            audio.sfxSource = go.AddComponent<AudioSource>();
            // One clip per name is added to sfxClips in this order, each a blank clip carrying
            // that name.
            string[] names =
            {
                "Fart1", "Fart2", "FirstBlood", "FirstKill1", "FirstKill2", "ShutDown1", "ShutDown2",
                "DoubleKill1", "DoubleKill2", "TripleKill1", "TripleKill2", "QuadraKill1", "QuadraKill2",
                "PentaKill1", "PentaKill2", "LegendaryKill", "Star"
            };
            foreach (string name in names)
            {
                audio.sfxClips.Add(Sound(name));
            }
        }

        void BuildSkins()
        {
            skinManager = Root("SkinManager").AddComponent<SkinManager>();
            // The zero-price first entry of each list is the one Skin leaves unlocked; prices rise
            // after it.
            skinManager.gulpieSkins = new List<SkinManager.Skin>
            {
                Skin("Classic", 0, "Basic"), Skin("Mint", 50, "Basic"), Skin("Tiger", 100, "Animal"),
                Skin("Panda", 150, "Animal"), Skin("Portugal", 200, "Region")
            };
            skinManager.dinoSkins = new List<SkinManager.Skin>
            {
                Skin("Green", 0, "Dino"), Skin("Lava", 120, "Dino"), Skin("Gold", 300, "Rare Dino")
            };
        }

        static SkinManager.Skin Skin(string name, int price, string category)
        {
            SkinManager.Skin skin = new SkinManager.Skin();
            skin.skinName = name;
            skin.price = price;
            // The first skin of each character is free and owned from the start.
            skin.locked = price > 0;
            skin.catergory = category;
            // Material and icon are blank assets named after the skin.
            skin.skinMaterial = Mat(name);
            skin.storeIcon = Icon(name);
            return skin;
        }

        #endregion

        #region City

        void BuildCity()
        {
            GameObject go = Root("BlockManager");
            blockManager = go.AddComponent<BlockManager>();
            // A 4 by 4 grid of 10-unit blocks, matching the 10 x 10 bounds that BlockPrefab gives
            // each block.
            blockManager.cityBlockSize = 10;
            blockManager.cityLength = 4;
            blockManager.cityWidth = 4;
            blockManager.vehicleChance = 0.5f;
            // The numbers after each name are building levels, one per quarter. Block A has levels
            // 1, 1, 2 and 3.
            blockManager.blockPrefabs.Add(BlockPrefab("Block A", 1, 1, 2, 3));
            blockManager.blockPrefabs.Add(BlockPrefab("Block B", 1, 2, 1, 4));
            blockManager.blockPrefabs.Add(BlockPrefab("Block C", 1, 1, 1, 2));
            blockManager.vehiclePrefabs.Add(VehiclePrefab("Taxi"));
            blockManager.vehiclePrefabs.Add(VehiclePrefab("Bus"));
            blockManager.powerUpVehicle = VehiclePrefab("PowerUpTruck");
            // End pieces are only drawn; Model gives them no collider.
            blockManager.endPiece = Prefab(Model("End Piece", null, Vector3.zero));
            blockManager.endPieceCorner = Prefab(Model("End Piece Corner", null, Vector3.zero));

            // Seven spawn points around the centre crossing (GenerateCity moves the parent there):
            // the player's first, then the bots'; all inside the city bounds.
            Transform spawnParent = Node("SpawnPoints", go.transform, Vector3.zero).transform;
            blockManager.spawnPointParent = spawnParent;
            // With 4 by 4 blocks of 10 units, the city spans 40 units, 20 each way from the
            // centre, so offsets of at most 15 stay inside.
            Vector3[] offsets =
            {
                new Vector3(0, 0, 0), new Vector3(-10, 0, -10), new Vector3(-10, 0, 10), new Vector3(10, 0, -10),
                new Vector3(10, 0, 10), new Vector3(-15, 0, 0), new Vector3(0, 0, -15)
            };
            for (int i = 0; i < offsets.Length; i++)
            {
                // Points are named SpawnPoint1 to SpawnPoint7 and listed in offsets order, so the
                // player's point comes first.
                blockManager.spawnPoints.Add(Node("SpawnPoint" + (i + 1), spawnParent, offsets[i]).transform);
            }
        }

        /// <summary>
        /// A 10 x 10 block with a building in each quarter and a car path round its edge; the level
        /// lists are filled by PopulateBlock, as the editor does for a prefab.
        /// </summary>
        static GameObject BlockPrefab(string name, params int[] levels)
        {
            // Built inactive so no component on it wakes while it is still being assembled.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            Block block = go.AddComponent<Block>();
            BoxCollider bounds = go.AddComponent<BoxCollider>();
            bounds.size = new Vector3(10, 1, 10);
            block.outerBounds = bounds;

            // Quarter centres at ±2.5 split the 10-unit block into four 5 x 5 squares. One
            // building goes per level, so a block takes at most four levels.
            Vector3[] quarters = { new Vector3(-2.5f, 0, -2.5f), new Vector3(-2.5f, 0, 2.5f), new Vector3(2.5f, 0, 2.5f), new Vector3(2.5f, 0, -2.5f) };
            for (int i = 0; i < levels.Length; i++)
            {
                int level = levels[i];
                // Higher levels are bigger and pay more.
                float width = 3.5f + 0.25f * level;
                GameObject building = PropObject("Building" + (i + 1) + " (level " + level + ")", go.transform, quarters[i], new Vector3(width, 2 + 2 * level, width));
                BuildingEntity entity = building.AddComponent<BuildingEntity>();
                entity.buildingLvl = level;
                // Bounty is looked up by level in this table: level 1 pays 2, level 2 pays 5,
                // level 4 pays 20. A level must therefore be 0 to 4.
                entity.buildingBounty = new[] { 0, 2, 5, 10, 20 }[level];
                entity.meshRenderers.Add(building.GetComponent<MeshRenderer>());
                entity.colliders.Add(building.GetComponent<BoxCollider>());
            }

            // Path nodes sit half a unit inside each corner and are listed in order round the
            // edge.
            Vector3[] corners = { new Vector3(-4.5f, 0, -4.5f), new Vector3(-4.5f, 0, 4.5f), new Vector3(4.5f, 0, 4.5f), new Vector3(4.5f, 0, -4.5f) };
            for (int i = 0; i < corners.Length; i++)
            {
                block.carPathNodes.Add(Node("PathNode" + (i + 1), go.transform, corners[i]).transform);
            }

            // Prefab activates the block before PopulateBlock runs, so the fill happens on an
            // active hierarchy.
            GameObject prefab = Prefab(go);
            block.PopulateBlock();
            return prefab;
        }

        static GameObject VehiclePrefab(string name)
        {
            // Every vehicle prefab is a 1 x 1 x 2 solid with level 1, bounty 3 and speed 2; only
            // the name differs.
            GameObject go = PropObject(name, null, Vector3.zero, new Vector3(1, 1, 2));
            go.SetActive(false);
            VehicleEntity vehicle = go.AddComponent<VehicleEntity>();
            vehicle.buildingLvl = 1;
            vehicle.buildingBounty = 3;
            vehicle.speed = 2;
            vehicle.meshRenderers.Add(go.GetComponent<MeshRenderer>());
            vehicle.colliders.Add(go.GetComponent<BoxCollider>());
            // The sparkles sit one unit above the vehicle.
            vehicle.particleEffect = Node("Sparkles", go.transform, Vector3.up).AddComponent<ParticleSystem>();
            return Prefab(go);
        }

        /// <summary>
        /// A plain solid: a box collider of that size and a renderer with a blank material.
        /// </summary>
        static GameObject PropObject(string name, Transform parent, Vector3 position, Vector3 size)
        {
            GameObject go = Model(name, parent, position);
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        /// <summary>
        /// Something only drawn: a renderer with a blank material.
        /// </summary>
        static GameObject Model(string name, Transform parent, Vector3 position)
        {
            GameObject go = Node(name, parent, position);
            go.AddComponent<MeshRenderer>().material = Mat(name);
            return go;
        }

        #endregion

        #region Creatures

        void BuildCreatures()
        {
            GameObject playerObject = Root("Player");
            // The player moves at speed 5, the bots at 4.
            player = Creature<Player>(playerObject, "You", 5f);
            player.rigidBody = playerObject.AddComponent<Rigidbody>();
            // Reuses the capsule that Creature added rather than adding a second collider.
            player.playerCollider = playerObject.GetComponent<CapsuleCollider>();
            player.eatenMaterial = Mat("Eaten");
            // The poop model stays hidden until the player object is told to show it.
            player.poopCharacter = Model("Poop", playerObject.transform, Vector3.zero);
            player.poopCharacter.SetActive(false);
            player.smokeEffect = Node("Smoke", playerObject.transform, Vector3.up).AddComponent<ParticleSystem>();

            GameObject botsObject = Root("BotManager");
            botManager = botsObject.AddComponent<BotManager>();
            // Seven names are given for the six bots built below.
            botManager.botNames = new List<string> { "Chompy", "Munch", "Gobbler", "Nibbles", "Crunch", "Slurp", "Burp" };
            // Six bots plus the player make seven creatures. This matches the seven spawn points,
            // the seven reward levels and the seven classic summary rows.
            for (int i = 0; i < 6; i++)
            {
                GameObject botObject = Node("Bot" + (i + 1), botsObject.transform, Vector3.zero);
                Bot bot = Creature<Bot>(botObject, "Bot" + (i + 1), 4f);
                bot.botCollider = botObject.GetComponent<CapsuleCollider>();
                bots.Add(bot);
            }
            // The manager gets its own copy of the list, so later changes to bots do not reach it.
            botManager.bots = new List<Bot>(bots);

            GameObject crownObject = Root("Crown");
            crownObject.AddComponent<MeshRenderer>().material = Mat("Gold");
            crown = crownObject.AddComponent<Crown>();

            GameObject markers = Root("DeathMarkerManager");
            DeathMarkerManager markerManager = markers.AddComponent<DeathMarkerManager>();
            // Built with no parent, the marker is not one of the roots; Prefab activates it
            // itself.
            GameObject marker = Node("DeathMarker", null, Vector3.zero);
            marker.SetActive(false);
            DeathMarker deathMarker = marker.AddComponent<DeathMarker>();
            deathMarker.renderers.Add(Node("Puddle", marker.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>());
            markerManager.deathMarkerPrefab = Prefab(marker);

            GameObject effects = Root("PowerupEffectManager");
            PowerupEffectManager effectManager = effects.AddComponent<PowerupEffectManager>();
            // Each effect's particles start on its on event and stop on its off event.
            effectManager.speedBoostEffectPrefab = EffectPrefab("SpeedEffect", GameplayManager.Powerups.SPEED);
            effectManager.invincibilityEffectPrefab = EffectPrefab("InvincibilityEffect", GameplayManager.Powerups.INVINCIBLE);
        }

        static GameObject EffectPrefab(string name, GameplayManager.Powerups type)
        {
            GameObject go = Node(name, null, Vector3.zero);
            go.SetActive(false);
            PowerupEffect effect = go.AddComponent<PowerupEffect>();
            ParticleSystem particles = go.AddComponent<ParticleSystem>();
            effect.powerupType = type;
            effect.onEvent = new UnityEvent();
            effect.offEvent = new UnityEvent();
            effect.onEvent.AddListener(particles.Play);
            effect.offEvent.AddListener(particles.Stop);
            return Prefab(go);
        }

        /// <summary>
        /// A creature (the player or a bot) with both character sets, Gulpie and Dino, each with its
        /// renderers, four eat points and an animator whose Eat clip lasts a second.
        /// </summary>
        static T Creature<T>(GameObject go, string entityName, float speed) where T : GameplayEntity
        {
            // A capsule of radius 0.75 and height 2, which also becomes the entity's collider.
            CapsuleCollider body = go.AddComponent<CapsuleCollider>();
            body.radius = 0.75f;
            body.height = 2f;
            ScalingCharacter scaling = go.AddComponent<ScalingCharacter>();
            // The scale curve rises from 0 to 1.2 at time 0.6, then settles at 1 at time 1,
            // overshooting before the final size.
            scaling.curveScale = Curve(0f, 0f, 0.6f, 1.2f, 1f, 1f);
            scaling.scaleIncrement = 0.3f;
            scaling.speed = 1f;

            T entity = go.AddComponent<T>();
            entity.entityName = entityName;
            entity.speed = speed;
            entity.entityColliders.Add(body);
            // Gulpie, with a face, is set 0 and starts visible. Dino, without a face, is set 1 and
            // is hidden right after.
            entity.characterSets.Add(CharacterSet(go.transform, "Gulpie", true));
            entity.characterSets.Add(CharacterSet(go.transform, "Dino", false));
            entity.characterSets[1].parentObject.SetActive(false);

            // The entity's own fields refer to set 0's lists and animator, the same objects, so
            // the creature starts as a Gulpie.
            GameplayEntity.CharacterSet first = entity.characterSets[0];
            entity.entityRenderers = first.entityRenderers;
            entity.faceRenderers = first.faceRenderers;
            entity.eatPoints = first.eatPoints;
            entity.animator = first.animator;
            // The crown snap point sits 2.5 units up, above the 2-unit body.
            entity.crownSnapPoint = Node("CrownSnapPoint", go.transform, new Vector3(0, 2.5f, 0)).transform;
            return entity;
        }

        static GameplayEntity.CharacterSet CharacterSet(Transform parent, string name, bool face)
        {
            GameObject model = Node(name, parent, Vector3.zero);
            GameplayEntity.CharacterSet set = new GameplayEntity.CharacterSet();
            set.characterSetName = name;
            set.parentObject = model;
            set.entityRenderers.Add(Node(name + "Body", model.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>());
            if (face)
            {
                set.faceRenderers.Add(Node(name + "Face", model.transform, new Vector3(0, 1.2f, 0.5f)).AddComponent<SkinnedMeshRenderer>());
            }
            // From the front of the mouth inward.
            for (int i = 0; i < 4; i++)
            {
                // Example: point 1 is at height 1 and depth 1.2; point 4 is at height 1.45 and
                // depth 0.
                set.eatPoints.Add(Node("EatPoint" + (i + 1), model.transform, new Vector3(0, 1f + 0.15f * i, 1.2f - 0.4f * i)).transform);
            }
            set.animator = model.AddComponent<Animator>();
            // Idle lasts 2 seconds; Walk and Eat last 1 second each.
            set.animator.runtimeAnimatorController = Controller(name + "Controller", Clip("Idle", 2f), Clip("Walk", 1f), Clip("Eat", 1f));
            return set;
        }

        #endregion

        void BuildGameplayManager()
        {
            gameplayManager = Root("GameplayManager").AddComponent<GameplayManager>();
            gameplayManager.player = player;
            gameplayManager.crown = crown;
            // All three modes last 120 seconds. Power-up duration and spawn time are both 30.
            gameplayManager.battleTime = 120f;
            gameplayManager.classicTime = 120f;
            gameplayManager.soloTime = 120f;
            gameplayManager.powerUpDuration = 30f;
            gameplayManager.powerUpSpawnTime = 30f;
            gameplayManager.numberOfPowers = 3;
            gameplayManager.chanceOfPowerUp = 0.5f;
            // Index 0 is unused: level n needs expLevels[n] exp to reach level n + 1.
            gameplayManager.expLevels = new List<int> { 0, 5, 15, 30, 50, 80, 120 };
            // Stars for 1st to 7th place.
            gameplayManager.rewardLevels = new List<int> { 30, 20, 15, 10, 8, 5, 3 };
            // Sessions needed for each summoner level.
            gameplayManager.summonerLevels = new List<int> { 0, 3, 10, 25, 50 };
        }

        void BuildCamera()
        {
            GameObject go = Root("Main Camera");
            // The camera starts 5 units up and 10 behind the origin, and SmoothFollow then tracks
            // the player.
            go.transform.position = new Vector3(0, 5, -10);
            mainCamera = go.AddComponent<Camera>();
            mainCamera.fieldOfView = 60f;
            go.AddComponent<PerspectiveCamera>();
            go.AddComponent<SmoothFollow>().target = player.transform;
        }

        void BuildWebview(string subscriptionUrl, string countryUrl)
        {
            GameObject go = Root("WebviewManager");
            webviewManager = go.AddComponent<WebviewManager>();
            // The subscription URL serves both the manager's check and, below, the base of each
            // region's offer page.
            webviewManager.checkURL = subscriptionUrl;
            webviewManager.closeButtonDelay = 7.5f;

            // On the manager's own object: its Awake starts the look-up at once.
            countryCode = go.AddComponent<GetCountryCode>();
            countryCode.url = countryUrl;
            webviewManager.getCountryCode = countryCode;

            // codes and regions are parallel arrays; index i pairs a country code with its Region
            // value.
            string[] codes = { "PT", "GR", "CA" };
            WebviewManager.Region[] regions = { WebviewManager.Region.PT, WebviewManager.Region.GR, WebviewManager.Region.CA };
            for (int i = 0; i < codes.Length; i++)
            {
                CustomAdRegion region = Node("Region " + codes[i], go.transform, Vector3.zero).AddComponent<CustomAdRegion>();
                region.region = regions[i];
                region.countryCode = codes[i];
                CustomAdRegion.CustomAd offer = new CustomAdRegion.CustomAd();
                offer.placementName = "offer";
                // Example: the PT region's offer page is the subscription URL followed by
                // "offer/pt".
                offer.url = subscriptionUrl + "offer/" + codes[i].ToLowerInvariant();
                region.adList.Add(offer);
                webviewManager.customAdRegionList.Add(region);
            }

            // The page itself is the web view stand-in; this is the frame around it.
            GameObject background = Panel("WebviewBackground", canvas);
            background.AddComponent<Image>().color = Color.black;
            Label("WebviewTitle", background.transform, "Special offer");
            webviewManager.webviewBackground = background;
            // The close button and its backing are children of the background, so hiding the
            // background hides both.
            webviewManager.closeButton = ButtonObject("CloseButton", background.transform, "X", () => WebviewManager.instance.CloseWebview());
            webviewManager.closeButtonBack = Panel("CloseButtonBack", background.transform).GetComponent<RectTransform>();
            // The frame starts hidden and is shown only when the manager opens it.
            background.SetActive(false);
        }

        #region Menu and store

        void BuildMenu(string subscriptionUrl)
        {
            // The star wallet shows wherever stars are earned or spent.
            GameObject walletScreen = Screen("WalletPanel", AppState.MainMenu, AppState.SkinStore, AppState.GameLobby,
                AppState.GameSummaryClassic, AppState.GameSummaryBattle, AppState.GameSummarySolo);
            wallet = walletScreen.AddComponent<UIStarWallet>();
            wallet.starObject = ImageObject("StarIcon", walletScreen.transform, Color.yellow).transform;
            wallet.textStarCount = Label("StarCount", walletScreen.transform, "0");
            // The wallet curve goes 0, up to 1 at time 0.5, back to 0 at time 1: a pulse that
            // returns to rest size.
            wallet.curveScale = Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
            wallet.scalingSize = 0.3f;
            wallet.speed = 0.25f;

            GameObject burst = Panel("StarBurst", canvas);
            UIStarBurstManager starBurst = burst.AddComponent<UIStarBurstManager>();
            starBurst.wallet = wallet;
            // The flying star is a UI object, so it gets a RectTransform like the panels do.
            GameObject star = new GameObject("FlyingStar", typeof(RectTransform));
            star.SetActive(false);
            star.AddComponent<Image>().color = Color.yellow;
            starBurst.starPrefab = Prefab(star);

            GameObject menu = Screen("MenuScreen", AppState.MainMenu);
            GameObject logo = Panel("Logo", menu.transform);
            logo.AddComponent<Animator>();
            logo.AddComponent<StateAnimation>().transitionStates = new List<AppState> { AppState.MainMenu };

            GameObject summoner = Panel("SummonerLevel", menu.transform);
            UISummonerLevel summonerLevel = summoner.AddComponent<UISummonerLevel>();
            summonerLevel.summonerLevelText = Label("SummonerLevelText", summoner.transform, "1");
            summonerLevel.xpBarText = Label("SummonerXpText", summoner.transform, "");
            summonerLevel.xpBarImage = ImageObject("SummonerXpBar", summoner.transform, Color.green);

            // The mode buttons colour the mode panel and the play button with their own colour.
            GameObject playPanelObject = Panel("PlayPanel", menu.transform);
            UIPlayPanel playPanel = playPanelObject.AddComponent<UIPlayPanel>();
            // The mode panel starts in the classic colour before any mode button is pressed.
            Image modePanel = ImageObject("ModePanel", playPanelObject.transform, ClassicColor);
            // PLAY leads to the lobby; the lobby's START button then moves on to loading.
            playButton = ButtonObject("PlayButton", playPanelObject.transform, "PLAY", () => StateManager.instance.ChangeState(AppState.GameLobby));
            playPanel.playButtonImage = playButton.GetComponent<Image>();
            classicButton = ModeButton("ClassicButton", "Classic", GameMode.Classic, ClassicColor, modePanel, playPanel);
            battleButton = ModeButton("BattleButton", "Battle", GameMode.Battle, BattleColor, modePanel, playPanel);
            soloButton = ModeButton("SoloButton", "Solo", GameMode.Solo, SoloColor, modePanel, playPanel);

            storeButton = ButtonObject("StoreButton", menu.transform, "Skins", () => StateManager.instance.ChangeState(AppState.SkinStore));

            UIAdButtonRemover adRemover = Panel("AdButtonRemover", menu.transform).AddComponent<UIAdButtonRemover>();
            // The purchase itself is the billing service's; the stand-in answers unpaid.
            adRemover.buyButton = ButtonObject("RemoveAdsButton", adRemover.transform, "Remove Ads", () => Debug.Log("Remove Ads: purchase not available")).gameObject;

            UIGetVersion version = Panel("Version", menu.transform).AddComponent<UIGetVersion>();
            version.versionText = Label("VersionText", version.transform, "");

            GameObject subscriptionPanel = Panel("SubscriptionPanel", menu.transform);
            subscription = subscriptionPanel.AddComponent<CheckSubscription>();
            subscription.URL = subscriptionUrl;
            usernameInput = Panel("UsernameInput", subscriptionPanel.transform).AddComponent<InputField>();
            subscription.inputField = usernameInput;
            subscription.outputText = Panel("SubscriptionResult", subscriptionPanel.transform).AddComponent<Text>();
            checkButton = ButtonObject("CheckButton", subscriptionPanel.transform, "Check subscription", () => subscription.GetInfo());

            // Opens the "offer" placement, the same placementName given to each region's ad.
            offerButton = ButtonObject("OfferButton", menu.transform, "Special offer", () =>
            {
                WebviewManager.instance.LaunchWebView("offer");
                WebviewManager.instance.GetInfo();
            });

            // On entering MainMenu, sets up the gameplay menu, then refreshes the play panel,
            // stars, summoner level and ad button in that order.
            Listener("MainMenuLogic", new[] { AppState.MainMenu }, () =>
            {
                GameplayManager.instance.SetUpMenu();
                playPanel.UpdatePlayPanel();
                wallet.UpdateStars();
                summonerLevel.UpdateSummonerLevel();
                adRemover.DeactivateTheBuyButton();
            });
        }

        Button ModeButton(string name, string label, GameMode mode, Color color, Image modePanel, UIPlayPanel playPanel)
        {
            // Mode buttons are children of the mode panel image, so they sit on the colour they
            // change.
            Button button = ButtonObject(name, modePanel.transform, label, null);
            button.GetComponent<Image>().color = color;
            UIGameModeSelector selector = button.gameObject.AddComponent<UIGameModeSelector>();
            selector.gameMode = mode;
            selector.gameModeColor = modePanel;
            selector.playModeColor = playPanel.playButtonImage;
            button.onClick.AddListener(selector.GameModeSelector);
            playPanel.gameModeSelectors.Add(selector);
            return button;
        }

        void BuildStore()
        {
            GameObject store = Screen("StoreScreen", AppState.SkinStore);
            Label("StoreTitle", store.transform, "Skins");
            skinPanel = store.AddComponent<UISkinPanel>();
            skinPanel.contentPanel = Panel("StoreContent", store.transform).GetComponent<RectTransform>();
            skinPanel.skinButtonPrefab = SkinButtonPrefab();
            // Each call returns the section's grid and hands back its outer panel through the out
            // parameter.
            skinPanel.gulpieBasicPanel = StoreSection("GulpieBasic", "Basic", out skinPanel.gulpieBasicPanelParent);
            skinPanel.gulpieAnimalPanel = StoreSection("GulpieAnimal", "Animal", out skinPanel.gulpieAnimalPanelParent);
            skinPanel.gulpieCountryPanel = StoreSection("GulpieRegion", "Region", out skinPanel.gulpieCountryPanelParent);
            skinPanel.dinoBasicPanel = StoreSection("DinoBasic", "Dino", out skinPanel.dinoBasicPanelParent);
            skinPanel.dinoRarePanel = StoreSection("DinoRare", "Rare Dino", out skinPanel.dinoRarePanelParent);

            // The store is filled once, when the app leaves its start state (None is never entered
            // again). The new buttons are then named after their skins, so they can be tapped.
            Listener("StoreSetup", new[] { AppState.None }, null, () =>
            {
                skinPanel.PopulateStore();
                // The true argument includes inactive buttons. Example: a button whose name text
                // reads "Tiger" becomes "TigerSkin".
                foreach (UISkinButton button in skinPanel.contentPanel.GetComponentsInChildren<UISkinButton>(true))
                {
                    button.gameObject.name = button.nameText.text + "Skin";
                }
            });

            // Back appears in the store and the lobby, and both decisions lead to MainMenu.
            GameObject back = Screen("BackPanel", AppState.SkinStore, AppState.GameLobby);
            StateDecision decision = back.AddComponent<StateDecision>();
            decision.decisions = new List<decide>
            {
                new decide { checkState = AppState.SkinStore, gotoState = AppState.MainMenu },
                new decide { checkState = AppState.GameLobby, gotoState = AppState.MainMenu }
            };
            backButton = ButtonObject("BackButton", back.transform, "Back", decision.RunDecision);
        }

        GridLayoutGroup StoreSection(string name, string title, out RectTransform section)
        {
            // Sections stack under contentPanel in call order.
            GameObject go = Panel(name + "Section", skinPanel.contentPanel);
            Label(name + "Title", go.transform, title);
            section = go.GetComponent<RectTransform>();
            return Panel(name + "Grid", go.transform).AddComponent<GridLayoutGroup>();
        }

        static GameObject SkinButtonPrefab()
        {
            GameObject go = new GameObject("SkinButton", typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            UISkinButton skinButton = go.AddComponent<UISkinButton>();
            skinButton.iconImage = ImageObject("SkinIcon", go.transform, Color.white);
            skinButton.nameText = Label("SkinName", go.transform, "");
            skinButton.priceText = Label("SkinPrice", go.transform, "");
            skinButton.selectedMark = Label("Equipped", go.transform, "Equipped").gameObject;
            skinButton.selectedMark.SetActive(false);
            return Prefab(go);
        }

        #endregion

        #region Lobby, loading, countdown

        void BuildLobby()
        {
            GameObject lobby = Screen("LobbyScreen", AppState.GameLobby);
            Label("LobbyTitle", lobby.transform, "Power-ups");
            UIGameLoadingPanel loadingPanel = lobby.AddComponent<UIGameLoadingPanel>();
            // Costs are 10, 15 and 20 stars. Each out parameter hands the lobby panel that
            // button's CheckAmount.
            speedPowerup = PowerupButton("SpeedPowerup", lobby.transform, "Speed x2", 10, GameplayManager.Powerups.SPEED, out loadingPanel.speedPowerup);
            sizePowerup = PowerupButton("SizePowerup", lobby.transform, "Size up", 15, GameplayManager.Powerups.SIZE, out loadingPanel.sizePowerup);
            invincibilityPowerup = PowerupButton("InvincibilityPowerup", lobby.transform, "Invincible", 20, GameplayManager.Powerups.INVINCIBLE, out loadingPanel.invincibilityPowerup);
            startButton = ButtonObject("StartButton", lobby.transform, "START", () => StateManager.instance.ChangeState(AppState.GameLoading));

            Listener("GameLobbyLogic", new[] { AppState.GameLobby }, () =>
            {
                GameplayManager.instance.SetUpGame();
                loadingPanel.CheckQueuedPowerups();
            });
        }

        /// <summary>
        /// A lobby power-up button: it pays its cost and, paid or free, applies the power-up and
        /// greys itself out.
        /// </summary>
        static Button PowerupButton(string name, Transform parent, string label, int cost, GameplayManager.Powerups type, out CheckAmount checkAmount)
        {
            // Example: "Speed x2" with cost 10 is labelled "Speed x2 (10 stars)".
            Button button = ButtonObject(name, parent, label + " (" + cost + " stars)", null);
            CheckAmount amount = button.gameObject.AddComponent<CheckAmount>();
            amount.cost = cost;
            amount.trueEvent = new UnityEvent();
            amount.falseEvent = new UnityEvent();
            UIButtonActivator activator = button.gameObject.AddComponent<UIButtonActivator>();
            activator.disableColor = Grey;
            activator.disableTextColor = Grey;
            // The activator is given empty image and text lists here.
            activator.images = new List<Image>();
            activator.texts = new List<TextMeshProUGUI>();
            UIPowerUPController controller = button.gameObject.AddComponent<UIPowerUPController>();
            controller.powerUp = type;
            // A click runs the cost check, and only trueEvent gets a listener, which applies the
            // power-up; falseEvent has none.
            button.onClick.AddListener(amount.CheckCostAmount);
            amount.trueEvent.AddListener(controller.ActivatePowerUp);
            checkAmount = amount;
            return button;
        }

        void BuildLoadingAndCountdown()
        {
            GameObject loading = Screen("LoadingScreen", AppState.GameLoading);
            UIGameLoadManager loadManager = loading.AddComponent<UIGameLoadManager>();
            loadManager.loadingTime = 2;
            loadManager.riseSpeed = 0.5f;
            loadManager.curve = Curve(0f, 0f, 1f, 1f);
            loadManager.progressBar = ImageObject("LoadingBar", loading.transform, Color.green);
            loadManager.progressPercent = Label("LoadingPercent", loading.transform, "");
            loadManager.gameModeTile = Label("ModeTitle", loading.transform, "");
            loadManager.gameModeObjective = Label("ModeObjective", loading.transform, "");
            loadManager.loadingProgressVerbiage = Label("LoadingTip", loading.transform, "");
            loadManager.loadingVerbiage = new List<string> { "Building the city...", "Waking up the monsters...", "Setting the table..." };
            // Listed as Classic, Battle, Solo.
            loadManager.gameModeColors = new List<Color> { ClassicColor, BattleColor, SoloColor };
            // The loading screen leads to Countdown, and the countdown below leads to GamePlay.
            loadManager.nextState = AppState.Countdown;
            Listener("GameLoadingLogic", new[] { AppState.GameLoading }, loadManager.LoadProgress);

            GameObject countdown = Screen("CountdownScreen", AppState.Countdown);
            UICountdownTimer timer = countdown.AddComponent<UICountdownTimer>();
            // A 3-count with green, yellow and red fills and a grey background for each count.
            timer.countdownTime = 3;
            timer.loadingTime = 0.5f;
            timer.curve = Curve(0f, 0f, 1f, 1f);
            timer.TimeSpot = ImageObject("TimeSpot", countdown.transform, Color.white);
            timer.timerCircle = ImageObject("TimerCircle", timer.TimeSpot.transform, Color.white);
            timer.counter = Label("CountdownNumber", timer.TimeSpot.transform, "");
            timer.goText = Label("GoText", countdown.transform, "GO!").gameObject;
            timer.fillColors = new List<Color> { Color.green, Color.yellow, Color.red };
            timer.backgroundColors = new List<Color> { Grey, Grey, Grey };
            timer.nextState = AppState.GamePlay;
            Listener("CountdownLogic", new[] { AppState.Countdown }, timer.StartCountdown);
        }

        #endregion

        #region Gameplay HUD

        void BuildHud()
        {
            // The HUD screen lists both GamePlay and GameOver, so it stays shown through game
            // over.
            GameObject hudObject = Screen("HUD", AppState.GamePlay, AppState.GameOver);
            hud = hudObject.AddComponent<UIReference>();
            hud.timerText = Label("TimerText", hudObject.transform, "");
            hud.playerKillsText = Label("KillsText", hudObject.transform, "");
            hud.playerNameText = Label("PlayerNameText", hudObject.transform, "");

            GameObject ranking = Panel("RankingPanel", hudObject.transform);
            hud.rankingPanel = ranking;
            // Three rank bars, named Rank1 to Rank3, added in that order.
            for (int i = 1; i <= 3; i++)
            {
                UIReference.RankBar bar = new UIReference.RankBar();
                bar.barObject = Panel("Rank" + i + "Bar", ranking.transform);
                bar.nameText = Label("Rank" + i + "Name", bar.barObject.transform, "");
                bar.expText = Label("Rank" + i + "Exp", bar.barObject.transform, "");
                bar.fill = ImageObject("Rank" + i + "Fill", bar.barObject.transform, Color.green);
                hud.rankBars.Add(bar);
            }

            hud.xpFill = ImageObject("XpBar", hudObject.transform, new Color(0f, 1f, 1f, 1f));
            hud.soloFill = ImageObject("SoloBar", hudObject.transform, SoloColor);
            hud.soloText = Label("SoloText", hudObject.transform, "");

            hud.killText = FloatingText("KillPopup", hudObject.transform);
            hud.killingSpreeText = FloatingText("SpreePopup", hudObject.transform);
            hud.xpText = FloatingText("XpPopup", hudObject.transform);
            hud.levelUpText = FloatingText("LevelUpPopup", hudObject.transform);

            hud.eatenScreen = Panel("EatenScreen", hudObject.transform);
            hud.eatenByText = Label("EatenByText", hud.eatenScreen.transform, "");
            hud.eatenCountdownText = Label("EatenCountdown", hud.eatenScreen.transform, "");
            hud.eatenScreen.SetActive(false);
            hud.powerupChest = ImageObject("PowerupChest", hudObject.transform, Color.yellow).gameObject;
            Label("ChestText", hud.powerupChest.transform, "Power-up chest!");
            hud.powerupChest.SetActive(false);

            // Host finds the joystick only while the HUD object is active in the hierarchy.
            GameObject stick = ImageObject("Joystick", hudObject.transform, Grey).gameObject;
            joystick = stick.AddComponent<VirtualJoystick>();

            // The arrows toward the bots and the power-up cars.
            GameObject pointers = Panel("PointerCanvas", hudObject.transform);
            gameplayManager.pointerCanvas = pointers.AddComponent<Canvas>();
            gameplayManager.uiPointerPrefab = PointerPrefab("BotPointer");
            gameplayManager.powerupUIPointerPrefab = PointerPrefab("PowerupPointer");

            Listener("GamePlayLogic", new[] { AppState.GamePlay }, () => GameplayManager.instance.StartGame());
        }

        static UIFloatingText FloatingText(string name, Transform parent)
        {
            GameObject go = Panel(name, parent);
            UIFloatingText floating = go.AddComponent<UIFloatingText>();
            // Popups float for 1.25 seconds from the start point to an end point 100 units up at
            // 1.5 scale.
            floating.floatTime = 1.25f;
            floating.textDisplay = Label(name + "Text", go.transform, "");
            floating.startPoint = Panel(name + "Start", go.transform).GetComponent<RectTransform>();
            floating.endPoint = Panel(name + "End", go.transform).GetComponent<RectTransform>();
            floating.endPoint.localPosition = new Vector3(0, 100, 0);
            floating.endPoint.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            return floating;
        }

        static GameObject PointerPrefab(string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<Image>();
            go.AddComponent<UIPointer>();
            return Prefab(go);
        }

        #endregion

        #region Game over and summaries

        void BuildGameOverAndSummaries()
        {
            GameObject gameOver = Screen("GameOverScreen", AppState.GameOver);
            Label("GameOverText", gameOver.transform, "GAME OVER");
            GameOverTransition transition = gameOver.AddComponent<GameOverTransition>();
            transition.transitionTime = 3f;
            // On entering GameOver, starts the transition, locks the player, stops the bots and
            // settles the power-up chest, in that order.
            Listener("GameOverLogic", new[] { AppState.GameOver }, () =>
            {
                transition.StartTransition();
                GameplayManager.instance.player.TogglePlayerLock(true);
                BotManager.instance.ToggleBots(false);
                UIReference.instance.SettlePowerupChest();
            });

            // One double-stars offer and way back for the three summaries.
            GameObject footer = Screen("SummaryFooter", AppState.GameSummaryClassic, AppState.GameSummaryBattle, AppState.GameSummarySolo);
            // One UIDoubleStars is shared by all three summaries below, and each is given it.
            UIDoubleStars doubleStars = footer.AddComponent<UIDoubleStars>();
            RewardParts(footer, doubleStars);
            doubleStarsButton = ButtonObject("DoubleStarsButton", footer.transform, "Double stars", doubleStars.RewardDoubleStars);
            menuButton = ButtonObject("MenuButton", footer.transform, "Menu", () => StateManager.instance.ChangeState(AppState.MainMenu));

            GameObject classic = Screen("ClassicSummary", AppState.GameSummaryClassic);
            Label("ClassicTitle", classic.transform, "Classic results");
            UIClassicSummary classicSummary = classic.AddComponent<UIClassicSummary>();
            RewardParts(classic, classicSummary);
            classicSummary.delay = 1f;
            classicSummary.doubleStars = doubleStars;
            classicSummary.starCount = Label("ClassicStars", classic.transform, "");
            classicSummary.playerRank = Label("ClassicRank", classic.transform, "");
            classicSummary.playerRankingControllers = new List<UIPlayerRankingController>();
            // Seven rows, Row1 to Row7, each with a hidden "<- you" mark.
            for (int i = 1; i <= 7; i++)
            {
                GameObject row = Panel("Row" + i, classic.transform);
                UIPlayerRankingController rowController = row.AddComponent<UIPlayerRankingController>();
                rowController.rankText = Label("Row" + i + "Rank", row.transform, "");
                rowController.nameText = Label("Row" + i + "Name", row.transform, "");
                rowController.expText = Label("Row" + i + "Exp", row.transform, "");
                rowController.starsText = Label("Row" + i + "Stars", row.transform, "");
                rowController.highlight = Label("Row" + i + "You", row.transform, "<- you").gameObject;
                rowController.highlight.SetActive(false);
                classicSummary.playerRankingControllers.Add(rowController);
            }
            // The exit action resets the ranking when the classic summary state is left.
            Listener("ClassicSummaryLogic", new[] { AppState.GameSummaryClassic }, classicSummary.UpdateClassicSummary, classicSummary.ResetRanking);

            GameObject battle = Screen("BattleSummary", AppState.GameSummaryBattle);
            Label("BattleTitle", battle.transform, "Battle results");
            UIBattleSummary battleSummary = battle.AddComponent<UIBattleSummary>();
            RewardParts(battle, battleSummary);
            battleSummary.delay = 1f;
            battleSummary.doubleStars = doubleStars;
            battleSummary.completionText = Label("BattleResult", battle.transform, "");
            battleSummary.consumeText = Label("BattleEatenBy", battle.transform, "");
            battleSummary.playerRank = Label("BattleRank", battle.transform, "");
            battleSummary.starCount = Label("BattleStars", battle.transform, "");
            battleSummary.starsRewarded = Label("BattleStarsRewarded", battle.transform, "");
            Listener("BattleSummaryLogic", new[] { AppState.GameSummaryBattle }, battleSummary.UpdateBattleSummary);

            GameObject solo = Screen("SoloSummary", AppState.GameSummarySolo);
            Label("SoloTitle", solo.transform, "Solo results");
            UICompletionProgress progress = solo.AddComponent<UICompletionProgress>();
            RewardParts(solo, progress);
            progress.doubleStars = doubleStars;
            progress.curve = Curve(0f, 0f, 1f, 1f);
            progress.riseSpeed = 0.25f;
            progress.fillBar = ImageObject("ProgressBar", solo.transform, SoloColor);
            progress.userProgress = Panel("ProgressMarker", solo.transform).GetComponent<RectTransform>();
            progress.percentText = Label("ProgressPercent", solo.transform, "");
            progress.verbiageText = Label("ProgressText", solo.transform, "");
            progress.starRewardText = Label("SoloStarReward", solo.transform, "");
            progress.starImage = ImageObject("SoloStarIcon", solo.transform, Color.yellow);
            Listener("SoloSummaryLogic", new[] { AppState.GameSummarySolo }, () => progress.showProgress());
        }

        /// <summary>
        /// The star controller and the star sound beside a reward screen, both called by its
        /// private reward event.
        /// </summary>
        static void RewardParts(GameObject go, MonoBehaviour rewarder)
        {
            // The star controller and sound go on the same object as the rewarder.
            UIStarController stars = go.AddComponent<UIStarController>();
            AudioController sound = go.AddComponent<AudioController>();
            // The field is private, so PrivateEvent reaches it by reflection.
            UnityEvent reward = PrivateEvent(rewarder, "rewardEvent");
            reward.AddListener(stars.rewardStars);
            reward.AddListener(sound.PlayRepeated);
        }

        #endregion

        #region Helpers

        GameObject Root(string name, bool ui = false)
        {
            // Only UI roots get a RectTransform.
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // Stays inactive until the last loop of BuildAll.
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        static GameObject Node(string name, Transform parent, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            // A null parent leaves the object at the top level. It is then not in roots, so
            // BuildAll does not activate it.
            go.transform.parent = parent;
            go.transform.localPosition = localPosition;
            return go;
        }

        static GameObject Panel(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.parent = parent;
            return go;
        }

        /// <summary>
        /// A UI screen shown in the given states: a canvas group faded by a UITransition.
        /// </summary>
        GameObject Screen(string name, params AppState[] states)
        {
            GameObject go = Panel(name, canvas);
            // UITransition fades this canvas group, and Host reads it to decide what can be tapped
            // and what is visible.
            go.AddComponent<CanvasGroup>();
            UITransition transition = go.AddComponent<UITransition>();
            transition.transitionStates = new List<AppState>(states);
            transition.transitionSpeed = 100f;
            return go;
        }

        static TextMeshProUGUI Label(string name, Transform parent, string text)
        {
            TextMeshProUGUI label = Panel(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        static Image ImageObject(string name, Transform parent, Color color)
        {
            Image image = Panel(name, parent).AddComponent<Image>();
            image.color = color;
            return image;
        }

        /// <summary>
        /// An image with a Button and a label child named after it ("PlayButton" gets "PlayLabel").
        /// </summary>
        static Button ButtonObject(string name, Transform parent, string label, UnityAction onClick)
        {
            GameObject go = ImageObject(name, parent, Color.white).gameObject;
            Button button = go.AddComponent<Button>();
            // Example: "StoreButton" gets "StoreLabel", while "SpeedPowerup", with no "Button" in
            // it, gets "SpeedPowerupLabel".
            Label(name.Replace("Button", "") + "Label", go.transform, label);
            // With a null action the button gets no listener; mode and power-up buttons are wired
            // by their callers.
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        /// <summary>
        /// A StateListener (the "UI Logic") with its private events wired as the inspector does.
        /// </summary>
        void Listener(string name, AppState[] states, UnityAction enter, UnityAction exit = null)
        {
            // Every listener is a child of UILogic, which must already exist.
            StateListener listener = Node(name, logic, Vector3.zero).AddComponent<StateListener>();
            listener.enterStates = new List<AppState>(states);
            if (enter != null)
            {
                PrivateEvent(listener, "enterEvent").AddListener(enter);
            }
            if (exit != null)
            {
                PrivateEvent(listener, "exitEvent").AddListener(exit);
            }
        }

        static UnityEvent PrivateEvent(object owner, string field)
        {
            // Reads a non-public instance field by name from the owner's runtime type and casts it
            // to UnityEvent. A name with no such field gives null from GetField, and the GetValue
            // call then throws.
            return (UnityEvent)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Marks a hierarchy built inactive as a prefab asset, then makes it active as a prefab is.
        /// </summary>
        static GameObject Prefab(GameObject go)
        {
            // The hierarchy is registered while still inactive, then activated.
            StandIn.Engine.MakePrefab(go);
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// An animation curve through the given (time, value) pairs.
        /// </summary>
        static AnimationCurve Curve(params float[] pairs)
        {
            // Numbers are read two at a time, and integer division drops an odd trailing number.
            // Example: Curve(0, 0, 1, 1) gives keys (0, 0) and (1, 1).
            Keyframe[] keys = new Keyframe[pairs.Length / 2];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = new Keyframe(pairs[2 * i], pairs[2 * i + 1]);
            }
            return new AnimationCurve(keys);
        }

        static Material Mat(string name)
        {
            // These assets are blank objects that carry only a name; clips also carry a length.
            return new Material { name = name };
        }

        static Sprite Icon(string name)
        {
            return new Sprite { name = name };
        }

        static AudioClip Sound(string name)
        {
            return new AudioClip { name = name };
        }

        static AnimationClip Clip(string name, float length)
        {
            return new AnimationClip { name = name, length = length };
        }

        static RuntimeAnimatorController Controller(string name, params AnimationClip[] clips)
        {
            return new RuntimeAnimatorController { name = name, animationClips = clips };
        }

        #endregion
    }
}
