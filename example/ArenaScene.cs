// Builds in code what the game's scene holds, the way the Unity scene holds its objects: the
// camera, the managers, the screens and their buttons, the dialog, the player, the weapons and the
// monster templates. Art, clips and video are blank placeholders. Tests build their scenes here.
using System.Collections.Generic;
using Headless;
using InControl;
using IxviRen;
using IxviRen.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArenaScene
{
    /// <summary>
    /// Every field below is public so callers can reach each built object; Create fills them all,
    /// and fills them again with new objects on a later load of the scene.
    /// </summary>
    public Camera Camera;
    public AudioPlayer Audio;
    public UIManager UI;
    public ModalDialogue Dialogue;
    public GameManager Game;
    public MonsterManager Monsters;
    public TwinstickPlayer Player;
    public WeaponList Weapons;
    public WeaponSelectList WeaponSelect;
    public ControlsPrompt Prompt;
    public FancyButton PlayButton, ResumeButton, EndGameContinue, LeaderboardContinue;
    public BasicShooter Blaster, EnemyGun;
    public Shotgun Shotgun;
    public LaserWeapon Laser;
    public Boomerang Boomerang;
    public CombatDamageDealer PlayerBullet, EnemyBullet;
    public ChaseMonster Chaser;
    public ChargingMonster Charger;
    public Monster Shooter;
    public LaserTurret Turret;
    public HeartPickup Heart;

    /// <summary>Prefabs are active objects under this inactive holder.</summary>
    Transform prefabs;
    /// <summary>
    /// Layer indices are looked up by name at the start of each Create. NameToLayer gives -1 for a
    /// name that is not a defined layer, so all three names must exist as layers.
    /// </summary>
    int playerLayer, enemyLayer, projectileLayer;

    /// <summary>Builds the scene, and again on each load of it, into the same handles.</summary>
    public static ArenaScene Build()
    {
        Host.Clear();
        var scene = new ArenaScene();
        scene.Create();
        // Binds the builder to this same instance, so a later load runs Create on it again. The
        // object returned here then points at the new objects rather than at those of the round
        // before.
        Host.SceneBuilder = scene.Create;
        return scene;
    }

    /// <summary>
    /// Parents with worldPositionStays false, so the child keeps its default local position,
    /// rotation and scale under the parent; a null parent leaves it at the scene root. Activity is
    /// set only after parenting.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Adds the component to a fresh object from Obj. Passing active false makes the object start
    /// inactive, which is how the monster and list templates are kept out of play.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        => Obj(name, parent, active).AddComponent<T>();

    /// <summary>
    /// A blank 32 by 32 texture, named after the art it is for, cut whole into one sprite pivoted
    /// at its centre. At Sprite.Create's default of 100 pixels per unit, the sprite spans 0.32
    /// units.
    /// </summary>
    static Sprite Art(string name)
    {
        var texture = new Texture2D(32, 32) { name = name };
        return Sprite.Create(texture, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// A mono clip at 44100 samples a second, sized from the seconds given. For example, 0.2 gives
    /// 8820 samples and a length of 0.2 s, which AudioPlayer.Play uses as the lifetime of the
    /// source it makes.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static TMP_Text Text(string name, Transform parent, string text = "")
    {
        var label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// The order of steps matters. Weapons come first because CreateGame takes Blaster as the
    /// default weapon and CreateMonsters clones EnemyGun. CreateUI needs Weapons and Game, and it
    /// must run before PlayButton is read at the end.
    /// </summary>
    void Create()
    {
        playerLayer = LayerMask.NameToLayer("Player");
        enemyLayer = LayerMask.NameToLayer("Enemy");
        projectileLayer = LayerMask.NameToLayer("Projectiles");

        // Placed 10 units back along z while facing +z, the default direction, so the z = 0 plane
        // where the player and monsters stand lies in front of it.
        Camera = Add<Camera>("Main Camera");
        Camera.transform.position = new Vector3(0, 0, -10);
        var events = Add<EventSystem>("EventSystem");

        Audio = Add<AudioPlayer>("Audio");
        Audio.InGameMusic = Clip("InGame", 120f);
        Audio.ButtonClick = Clip("Click", 0.1f);

        // Made afresh on each Create. Because this holder is inactive, templates under it take no
        // part in play, while clones made from them elsewhere come out active.
        prefabs = Obj("Prefabs", null, false).transform;
        CreateWeapons();
        CreateGame();
        CreateMonsters();
        CreateUI();
        CreateDialogue();
        // Gives the title screen's Play button the first selection; the start screen's
        // FirstSelected names the same button.
        events.firstSelectedGameObject = PlayButton.gameObject;
    }

    /// <summary>
    /// Builds a projectile template: a trigger circle of radius 0.2 on the projectile layer, a
    /// RigidMover at the given speed, and ClearableProjectile. The template never runs OnEnable
    /// under the inactive holder, so it is not in ClearAll's list and survives it. The method
    /// returns the base type, so any caller that needs T must cast.
    /// </summary>
    CombatDamageDealer Projectile<T>(string name, CombatEntity.CombatTeam team, float speed, float lifetime, int damage) where T : CombatDamageDealer
    {
        var dealer = Add<T>(name, prefabs);
        dealer.gameObject.layer = projectileLayer;
        dealer.Team = team;
        dealer.Damage = damage;
        dealer.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
        dealer.GetComponent<CircleCollider2D>().radius = 0.2f;
        dealer.gameObject.AddComponent<RigidMover>().Speed = speed;
        // A lifetime of 0 or less adds no DestroyInTime, so the projectile carries no timer of its
        // own; the boomerang projectile relies on this.
        if (lifetime > 0) dealer.gameObject.AddComponent<DestroyInTime>().Duration = lifetime;
        dealer.gameObject.AddComponent<ClearableProjectile>();
        return dealer;
    }

    void CreateWeapons()
    {
        PlayerBullet = Projectile<CombatDamageDealer>("PlayerBullet", CombatEntity.CombatTeam.Player, 15f, 2f, 10);
        EnemyBullet = Projectile<HomingBullet>("EnemyBullet", CombatEntity.CombatTeam.Enemy, 5f, 3f, 1);
        var spark = Add<DestroyInTime>("Spark", prefabs);
        spark.Duration = 0.2f;
        // One spark template, with a DestroyInTime duration of 0.2, is shared by both bullets.
        PlayerBullet.SpawnOnHit = EnemyBullet.SpawnOnHit = spark.gameObject;

        // Blaster and Shotgun both fire PlayerBullet, so changing that template changes both
        // player guns.
        Blaster = Add<BasicShooter>("Blaster", prefabs);
        Blaster.DisplayName = "Blaster";
        Blaster.Icon = Art("BlasterIcon");
        Blaster.CanHoldToFire = true;
        Blaster.Cooldown = 0.2f;
        Blaster.Projectile = PlayerBullet;
        Blaster.FireSFX = Clip("Shoot", 0.2f);

        Shotgun = Add<Shotgun>("Shotgun", prefabs);
        Shotgun.DisplayName = "Shotgun";
        Shotgun.Icon = Art("ShotgunIcon");
        Shotgun.UnlockThreshold = 1000;
        Shotgun.Cooldown = 0.5f;
        Shotgun.Projectile = PlayerBullet;
        Shotgun.FireSFX = Clip("ShotgunFire", 0.3f);

        Laser = Add<LaserWeapon>("Laser", prefabs);
        Laser.DisplayName = "Laser";
        Laser.Icon = Art("LaserIcon");
        Laser.UnlockThreshold = 2000;
        Laser.CanHoldToFire = true;
        Laser.Damage = 20;
        Laser.LeftIndicator = Add<SpriteRenderer>("LeftIndicator", Laser.transform);
        Laser.RightIndicator = Add<SpriteRenderer>("RightIndicator", Laser.transform);
        Laser.FireParticles = Add<ParticleSystem>("FireParticles", Laser.transform);
        Laser.ChargeSFX = Clip("Charge", 0.5f);
        Laser.FireSFX = Clip("LaserFire", 0.4f);

        // Passes 0 as lifetime, and both destroy flags are turned off below, so the projectile
        // passes through whatever it hits.
        var boomerangProjectile = Projectile<CombatDamageDealer>("BoomerangProjectile", CombatEntity.CombatTeam.Player, 10f, 0f, 10);
        boomerangProjectile.DestroyOnHitEntity = false;
        boomerangProjectile.DestroyOnHitAnything = false;
        Add<Spin>("Sprite", boomerangProjectile.transform).Speed = 720f;
        Boomerang = Add<Boomerang>("Boomerang", prefabs);
        Boomerang.DisplayName = "Boomerang";
        Boomerang.Icon = Art("BoomerangIcon");
        Boomerang.UnlockThreshold = 4000;
        Boomerang.Projectile = boomerangProjectile;
        Boomerang.FireSFX = Clip("Throw", 0.2f);
        Boomerang.ReturnSFX = Clip("Return", 0.2f);

        // Not added to Weapons below, so it never appears among the player's weapons; its one use
        // is as the gun that Shooter copies.
        EnemyGun = Add<BasicShooter>("EnemyGun", prefabs);
        EnemyGun.Cooldown = 0f;
        EnemyGun.Projectile = EnemyBullet;

        Weapons = ScriptableObject.CreateInstance<WeaponList>();
        // Program prints unlocked weapons in this order. The thresholds rise 1000, 2000, 4000 down
        // the list, and Blaster sets none.
        Weapons.Weapons.AddRange(new WeaponBase[] { Blaster, Shotgun, Laser, Boomerang });
    }

    void CreateGame()
    {
        Game = Add<GameManager>("GameManager");
        var border = Add<BoxCollider2D>("Border", Game.transform);
        Game.BorderPrefab = border.gameObject;
        Game.DefaultWeapon = Blaster;
        Game.WaveLabel = Text("WaveLabel", Game.transform);
        Game.WaveLabel.gameObject.AddComponent<ColourPaletteSprite>().Colour = ColourPaletteSprite.ColourType.Secondary;
        // TransitionImageEffect requires an Image, so Unity's AddComponent adds one here;
        // FadeFromBlack then fades that image. The Fader sits at the scene root, not under the
        // GameManager.
        Game.Fader = Obj("Fader").AddComponent<TransitionImageEffect>();

        Player = Add<TwinstickPlayer>("Player");
        Player.gameObject.layer = playerLayer;
        Player.Team = CombatEntity.CombatTeam.Player;
        Player.MaxHP = 5;
        Player.Speed = 5f;
        Player.DashAllowed = true;
        Player.DashSpeed = 10f;
        Player.PhysicsBody = Player.gameObject.AddComponent<Rigidbody2D>();
        Player.gameObject.AddComponent<CircleCollider2D>();
        Player.WeaponParent = Obj("WeaponParent", Player.transform).transform;
        Player.Reticle = Obj("Reticle", Player.transform).transform;
        Player.MainSprite = Add<SpriteRenderer>("Sprite", Player.transform);
        Player.MainSprite.sprite = Art("Player");
        Player.MainSprite.gameObject.AddComponent<ColourPaletteSprite>().Colour = ColourPaletteSprite.ColourType.Primary;
        Player.HitSFX = Clip("Hit", 0.2f);
        Player.DieSFX = Clip("Die", 0.5f);
        // Registered with the GameManager by hand. The player is a live, active object at the
        // scene root, not a template.
        Game.Players.Add(Player);
    }

    /// <summary>
    /// Monster templates are made inactive under the MonsterManager, so none of them acts on its
    /// own. Actions are appended in the order given.
    /// </summary>
    T Monster<T>(string name, int hp, int score, float speed, params Monster.Action[] actions) where T : Monster
    {
        // Needs Monsters to exist already, which is why CreateMonsters makes the manager before it
        // calls this.
        var monster = Add<T>(name, Monsters.transform, false);
        monster.gameObject.layer = enemyLayer;
        monster.Team = CombatEntity.CombatTeam.Enemy;
        monster.MaxHP = hp;
        monster.Score = score;
        monster.Speed = speed;
        monster.Actions.AddRange(actions);
        monster.gameObject.AddComponent<Rigidbody2D>();
        monster.gameObject.AddComponent<CircleCollider2D>();
        monster.DieSFX = Clip("MonsterDie", 0.3f);
        return monster;
    }

    void Contact(ChaseMonster monster)
    {
        // Contact damage sits on a child trigger of radius 0.6, wider than the body's
        // CircleCollider2D at its default radius of 0.5. Both destroy flags are off, so it stays
        // in place after each hit.
        monster.DamageCollider = Add<CombatDamageDealer>("Contact", monster.transform);
        monster.DamageCollider.Damage = 1;
        monster.DamageCollider.DestroyOnHitEntity = false;
        monster.DamageCollider.DestroyOnHitAnything = false;
        var trigger = monster.DamageCollider.gameObject.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.radius = 0.6f;
    }

    void CreateMonsters()
    {
        Monsters = Add<MonsterManager>("MonsterManager");

        Heart = Add<HeartPickup>("Heart", prefabs);
        Heart.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
        Heart.SFX = Clip("Heal", 0.3f);

        // global:: is needed because, inside this class, the bare name Monster binds to the
        // Monster<T> method rather than to the type.
        Chaser = Monster<ChaseMonster>("Chaser", 20, 100, 2f, global::Monster.Action.MoveTowards);
        Contact(Chaser);

        Shooter = Monster<Monster>("Shooter", 30, 200, 1.5f, global::Monster.Action.MoveTowards, global::Monster.Action.ShootAtPlayer,
            global::Monster.Action.Wander, global::Monster.Action.ShootQuad, global::Monster.Action.Wait, global::Monster.Action.ShootOct);
        // A copy of EnemyGun made as a child of Shooter, so every clone of Shooter carries its own
        // gun.
        Shooter.Weapon = Object.Instantiate(EnemyGun, Shooter.transform);
        Shooter.ShootSFX = Clip("EnemyShoot", 0.2f);
        Shooter.SpawnOnDeath = Heart.gameObject;

        // Given no actions at all, unlike the other three monsters.
        Charger = Monster<ChargingMonster>("Charger", 20, 150, 2f);
        Contact(Charger);
        Charger.ShrinkTransform = Obj("Body", Charger.transform).transform;

        Turret = Monster<LaserTurret>("Turret", 40, 300, 0f, global::Monster.Action.Wait);
        Turret.RotationSpeed = 45f;
        Turret.LaserPrefab = Obj("Beam", Turret.transform);
        Turret.LaserPrefab.AddComponent<SpriteRenderer>();
        Turret.DamageDealerPrefab = Obj("BeamDamage", Turret.transform);
        Turret.DamageDealerPrefab.AddComponent<SpriteRenderer>();
        Turret.LaserSFX = Clip("Laser", 0.3f);

        // Weights 3, 2, 1 and 1 are handed to MonsterManager in this order.
        foreach (var (monster, weight) in new (Monster, float)[] { (Chaser, 3f), (Shooter, 2f), (Charger, 1f), (Turret, 1f) })
            Monsters.MonsterPrefabs.Add(new MonsterManager.WeightedMonster { monster = monster, weight = weight });
    }

    T Screen<T>(UIManager.Screen screen) where T : UIScreen
    {
        // Named after the enum value, such as StartGame. The indexer assignment replaces an
        // earlier screen for the same key instead of throwing.
        var ui = Add<T>(screen.ToString(), UI.transform);
        UI.Screens[screen] = ui;
        return ui;
    }

    FancyButton Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick, bool isCancel = false)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Animator>();
        // The listener goes on the plain Button, while callers get back the FancyButton on the
        // same object. GetComponent<Button> reaches the Button again, which is how FirstSelected
        // is set later.
        button.onClick.AddListener(onClick);
        var fancy = button.gameObject.AddComponent<FancyButton>();
        fancy.IsCancel = isCancel;
        fancy.ControlImage = Add<Image>("Prompt", button.transform);
        // The label shows the name passed in, so both Continue buttons read Continue.
        Text("Label", button.transform, name);
        return fancy;
    }

    void CreateUI()
    {
        UI = Add<UIManager>("UI");
        UI.LoadScreen = Obj("LoadScreen", UI.transform);
        // The title screen is current from the start; Program prints it before any frame has run.
        UI.CurrentScreen = UIManager.Screen.StartGame;
        var images = ScriptableObject.CreateInstance<ButtonImageMap>();
        foreach (var key in new[] { Key.Return, Key.Escape, Key.LeftArrow, Key.RightArrow, Key.UpArrow, Key.DownArrow, Key.G })
            images.KeyMappings[key] = Art(key.ToString());
        images.MouseMappings[Mouse.LeftButton] = Art("LeftButton");
        foreach (var control in new[] { InputControlType.Action1, InputControlType.Action2, InputControlType.Action4, InputControlType.Command })
        {
            var styles = new ButtonImageMap.StyleToSpriteMap();
            foreach (var style in new[] { InputDeviceStyle.XboxOne, InputDeviceStyle.PlayStation4 })
                styles[style] = Art(style + "." + control);
            images.ButtonMappings[control] = styles;
        }
        UI.ButtonImages = images;

        // A MenuScreen pauses the game from the moment it starts showing until it is disabled, and
        // selects FirstSelected once shown.
        var startScreen = Screen<MenuScreen>(UIManager.Screen.StartGame);
        var start = startScreen.transform;
        WeaponSelect = Add<WeaponSelectList>("WeaponSelect", start);
        WeaponSelect.Weapons = Weapons;
        WeaponSelect.LeftArrow = Obj("LeftArrow", start);
        WeaponSelect.RightArrow = Obj("RightArrow", start);
        // Made inactive, as the template of the weapon select list.
        var item = Add<WeaponSelectItem>("Item", WeaponSelect.transform, false);
        item.gameObject.AddComponent<CanvasGroup>();
        item.Icon = Add<Image>("Icon", item.transform);
        item.NameLabel = Text("Name", item.transform);
        item.LockedIcon = Obj("Locked", item.transform);
        WeaponSelect.Template = item;
        PlayButton = Button("Play", start, () =>
        {
            Game.StartGame();
            UI.PushTransition(UIManager.Screen.InGameUI);
        });
        startScreen.FirstSelected = PlayButton.GetComponent<Button>();

        // A plain UIScreen rather than a MenuScreen, so showing it does not pause the game.
        var inGame = Screen<UIScreen>(UIManager.Screen.InGameUI).transform;
        Prompt = Add<ControlsPrompt>("ControlsPrompt", inGame);
        Prompt.Move = Add<Image>("Move", Prompt.transform);
        Prompt.Aim = Add<Image>("Aim", Prompt.transform);
        Prompt.Shoot = Add<Image>("Shoot", Prompt.transform);
        Prompt.Colours = Add<Image>("Colours", Prompt.transform);
        foreach (var style in new[] { InputDeviceStyle.XboxOne, InputDeviceStyle.PlayStation4 })
        {
            Prompt.MoveImages[style] = Art(style + ".Move");
            Prompt.AimImages[style] = Art(style + ".Aim");
            Prompt.ShootImages[style] = Art(style + ".Shoot");
            Prompt.ColourImages[style] = Art(style + ".Colours");
        }
        Prompt.WASD = Obj("WASD", Prompt.transform);
        Prompt.MouseMove = Obj("MouseMove", Prompt.transform);
        Prompt.MouseClick = Obj("MouseClick", Prompt.transform);
        Prompt.ColoursG = Obj("ColoursG", Prompt.transform);

        // The pause menu's cancel button. It and both Continue buttons below pop the UI stack.
        ResumeButton = Button("Resume", Screen<MenuScreen>(UIManager.Screen.MenuMain).transform, UI.PopStack, true);
        EndGameContinue = Button("Continue", Screen<MenuScreen>(UIManager.Screen.EndGame).transform, UI.PopStack);
        LeaderboardContinue = Button("Continue", Screen<MenuScreen>(UIManager.Screen.Leaderboard).transform, UI.PopStack);
        // FirstSelected is set through each button's parent, the MenuScreen it was created under.
        // The MenuMain screen gets none.
        foreach (var button in new[] { EndGameContinue, LeaderboardContinue })
            button.transform.parent.GetComponent<MenuScreen>().FirstSelected = button.GetComponent<Button>();
        // Once shown, this screen loads the active scene again, which runs Create anew.
        Screen<ReloadScreen>(UIManager.Screen.Reload);
    }

    void CreateDialogue()
    {
        // Root holds the whole dialog, and Panel is what ScaleTweenTarget scales. The header, the
        // three buttons with their labels, and the text, image and video templates all sit on the
        // panel.
        Dialogue = Add<ModalDialogue>("ModalDialogue");
        Dialogue.Root = Obj("Root", Dialogue.transform);
        var panel = Obj("Panel", Dialogue.Root.transform).transform;
        Dialogue.ScaleTweenTarget = panel;
        Dialogue.HeaderText = Text("Header", panel);
        Dialogue.ContentsParent = Obj("Contents", panel).transform;
        Dialogue.ConfirmButton = Add<Button>("Confirm", panel);
        Dialogue.ConfirmText = Text("Label", Dialogue.ConfirmButton.transform);
        Dialogue.CancelButton = Add<Button>("Cancel", panel);
        Dialogue.CancelText = Text("Label", Dialogue.CancelButton.transform);
        Dialogue.OkButton = Add<Button>("Ok", panel);
        Dialogue.OkText = Text("Label", Dialogue.OkButton.transform);
        Dialogue.TextPrefab = Text("TextTemplate", panel);
        Dialogue.ImagePrefab = Add<Image>("ImageTemplate", panel);
        Dialogue.VideoPrefab = Add<FancyUIVideoPlayer>("VideoTemplate", panel);
        Dialogue.VideoPrefab.gameObject.AddComponent<LayoutElement>();
    }
}
