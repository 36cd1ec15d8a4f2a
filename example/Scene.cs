/*
 * Builds scene 0 in code. Build creates the managers, player, thrown axe, camera, platforms, UI
 * and inactive templates, and wires their fields as an inspector would. It also records each
 * clickable UI element in buttons under the command text that Program matches. Load makes Build
 * the only scene in the build, loads it and runs two frames before the first command is read. A
 * button's shown predicate mostly reads an Animator's state or bools, so a command works only
 * while its panel's animator is in the matching state. Show turns the active objects into text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Scene 0 as the engine loads it: the game's objects, their inspector values and the inactive prefabs
// that GameManager spawns from. Frame runs the engine's loop at 60 frames a second of game time.
public static class Scene
{
    /// <summary>
    /// The player's LayerMask is 1 &lt;&lt; 8 = 256, and PlatformObject puts every platform top on
    /// this layer, so both uses depend on this one value.
    /// </summary>
    const int groundLayer = 8;
    /// <summary>
    /// The key is the command text typed on standard input. Build clears the dictionary and
    /// AddButton overwrites a repeated key, so entries always point at the newest objects.
    /// </summary>
    public static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

    /// <summary>
    /// One clickable UI element: the object that must be active in the hierarchy, an extra
    /// visibility test, and the action a click runs.
    /// </summary>
    public class Button
    {
        public GameObject gameObject;
        public Func<bool> shown;
        public Action onClick;

        public void Press()
        {
            // The hierarchy check comes first, so a button inside an inactive panel is refused
            // before its predicate is asked. A refused press runs no frames.
            if (!gameObject.activeInHierarchy || !shown())
            {
                Console.WriteLine("The button " + gameObject.name + " is not shown.");
                return;
            }
            // The click's frame, then one more, so that a scene the click loads has started.
            onClick();
            Frame();
            Frame();
        }
    }

    /// <summary>
    /// Build is registered as the only scene, so LoadScene(0) runs it. It is not called directly.
    /// </summary>
    public static void Load()
    {
        SceneManager.scenesInBuild.Clear();
        SceneManager.scenesInBuild.Add(Build);
        SceneManager.LoadScene(0);
        // These are two frames, as after a click, so the Start and first Update of the built
        // objects have run before any command is read.
        Frame();
        Frame();
    }

    public static void Frame()
    {
        // Each frame advances game time by 1/60 s, the same rate Program's wait uses to turn
        // seconds into frames.
        EngineLoop.Step(1f / 60);
    }

    static void Build()
    {
        buttons.Clear();
        // GameManager and AdsManager share one object, named GameManager.
        var managers = new GameObject("GameManager");
        GameManager game = managers.AddComponent<GameManager>();
        AdsManager ads = managers.AddComponent<AdsManager>();
        UpgradesManager shop = new GameObject("UpgradesManager").AddComponent<UpgradesManager>();

        // The capsule below is 1 high and centred on the player, so its bottom is at y -14.5 - 0.5
        // = -15. That is where the start platform's top and the hut stand.
        GameObject player = Make("Player", null, new Vector3(0, -14.5f, 0));
        PlayerController control = player.AddComponent<PlayerController>();
        player.AddComponent<Rigidbody>().mass = 2;
        AddCollider<CapsuleCollider>(player, new Vector3(0, 0, 0), new Vector3(0.8f, 1, 0.8f), false);
        control.speed = 6;
        control.maxLife = 30;
        control.maxArmor = 20;
        control.maxShield = 20;
        control.maxAxe = 10;
        // 1 << 8 = 256: only the ground layer is set in the mask.
        control.LayerMask = 1 << groundLayer;
        control.hands = Make("Hands", player.transform).AddComponent<Animator>();
        // The held axe, armour and shield start inactive under the player.
        control.Axe = Make("Axe", player.transform, new Vector3(0.4f, 0, 0.3f), false);
        control.Armor = Make("Armor", player.transform, new Vector3(0, 0, 0), false);
        control.Shield = Make("Shield", player.transform, new Vector3(-0.4f, 0, 0.3f), false);
        // The player's effects, one object each, named as their fields.
        foreach (FieldInfo field in typeof(PlayerController).GetFields().Where(f => f.FieldType == typeof(ParticleSystem)))
        {
            // Each ParticleSystem field gets its own child of the player, named after the field. A
            // new ParticleSystem field added to PlayerController therefore gets an object without
            // any change here.
            field.SetValue(control, Particles(field.Name, player.transform));
        }
        game.Player = player.transform;
        game._control = control;
        shop._control = control;

        // The thrown axe starts inactive at the scene root. It has a trigger collider and a
        // kinematic Rigidbody, so physics does not push it.
        GameObject axeThrow = Make("AxeThrow", null, new Vector3(0, 0, 0), false);
        AxeManager axe = axeThrow.AddComponent<AxeManager>();
        AddCollider<CapsuleCollider>(axeThrow, new Vector3(0, 0, 0), new Vector3(0.6f, 0.6f, 0.6f), true);
        axeThrow.AddComponent<Rigidbody>().isKinematic = true;
        Make("AxeModel", axeThrow.transform);
        // The held axe and the thrown axe are linked both ways: the thrown one knows the held
        // axe's transform and the player, and the player knows the thrown object and its manager.
        axe.Axe = control.Axe.transform;
        axe._control = control;
        axe.speed = 20;
        control.AxeThrow = axeThrow;
        control._axe = axe;

        GameObject mainCamera = Make("Main Camera", null, new Vector3(0, -10, -12));
        // The MainCamera tag is what the engine's Camera.main looks for.
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        control._cam = mainCamera.AddComponent<CameraController>();
        // This must follow the line above, so that the player and the axe shake the same
        // CameraController.
        axe._cam = control._cam;

        GameObject start = PlatformObject("StartPlatform", true);
        // The top child sits at local y 1, so with a y scale of 10 it lands 10 units above -25, at
        // -15, right under the player's feet. The other platform keeps scale 1 and stays inactive,
        // like the templates.
        start.transform.localScale = new Vector3(7, 10, 7);
        game.Platform = PlatformObject("Platform", false);
        game.Hut = Make("Hut", null, new Vector3(0, -15, 80));
        // The hut's capsule is a trigger, 6 high, with its centre raised 3 so that it rises from
        // the hut's base at y -15.
        AddCollider<CapsuleCollider>(game.Hut, new Vector3(0, 3, 0), new Vector3(5, 6, 5), true);

        // The level, coin and enemy-death effects sit at the scene root and are not attached to
        // any object that moves.
        game.levelParts = Particles("LevelParts", null);
        game.enemyDeath = Particles("EnemyDeath", null);
        game.coinPick = Particles("CoinPick", null);
        game.coinPickParts = Particles("CoinPickParts", null);
        shop.coinSpend = Particles("CoinSpend", null);

        // The UI is built before the templates. BuildUI reparents two of the player's effects, so
        // it has to run after the loop above.
        BuildUI(game, ads, shop, control);
        BuildPrefabs(game);
        // These are plain tuning values, set last because nothing above reads them.
        game.platCount = 20;
        game.obsCount = 8;
        game.trapCount = 4;
        game.coinsCount = 12;
        game.enemiesCount = 3;
        game.windChance = 20;
        game.rageChance = 20;
    }

    static void BuildUI(GameManager game, AdsManager ads, UpgradesManager shop, PlayerController control)
    {
        Transform ui = Make("UI", null).transform;
        // The UI root's Animator holds the canPlay bool that the play button's test reads.
        game.ui = ui.gameObject.AddComponent<Animator>();
        game.curLevel = Label("CurLevel", ui);
        game.nextLevel = Label("NextLevel", ui);
        game.levelFill = Make("LevelFill", ui).AddComponent<Image>();
        game.levelFill.fillAmount = 0;
        game.levelNewStuff = Make("LevelNewStuff", ui, new Vector3(0, 0, 0), false);
        game.scoreText = Label("Score", ui);
        game.highScoreText = Label("HighScore", ui);
        game.scoreIncreaseText = Label("ScoreIncrease", ui);
        game.coinsText = Label("Coins", ui);
        control.gameOverText = Label("GameOver", ui);
        control.curLifeImage = Make("LifeBar", ui).AddComponent<Image>().transform;
        control.curArmorImage = Make("ArmorBar", ui).AddComponent<Image>().transform;
        control.curShieldImage = Make("ShieldBar", ui).AddComponent<Image>().transform;
        control.curAxeImage = Make("AxeBar", ui).AddComponent<Image>().transform;
        control.curPowerUpImage = Make("PowerUp", ui).AddComponent<Image>();
        // A scale of zero hides the power-up image until something scales it. Show prints the
        // scale, so the change can be seen there.
        control.curPowerUpImage.transform.localScale = new Vector3(0, 0, 0);
        // These sprites carry only a name, which Show prints as the image's sprite.
        control.windIm = new Sprite { name = "WindIcon" };
        control.rageIm = new Sprite { name = "RageIcon" };
        // GetValueOrDefault gives false until the canPlay bool is set, so play is refused until
        // the game sets it.
        AddButton("play", Make("PlayButton", ui), () => game.ui.bools.GetValueOrDefault("canPlay"), game.Play);

        // The level-up panel starts inactive. The next and rewarded buttons always pass their own
        // test, so only the panel's activity gates them.
        game.LevelUpPanel = Make("LevelUpPanel", ui, new Vector3(0, 0, 0), false);
        game.levelAnim = game.LevelUpPanel.AddComponent<Animator>();
        AddButton("next", Make("NextButton", game.LevelUpPanel.transform), () => true, game.NextLevel);
        AddButton("rewarded", Make("RewardedButton", game.LevelUpPanel.transform), () => true, ads.ShowRewardedAd);

        game.buy = Make("Buy", ui).AddComponent<Animator>();
        shop.buyPanel = Make("BuyPanel", game.buy.transform, new Vector3(0, 0, 0), false);
        game.buyNewStuff = Make("BuyNewStuff", shop.buyPanel.transform, new Vector3(0, 0, 0), false);
        // The buy button sits inside buyPanel, which starts inactive, so buy is refused until
        // something activates that panel.
        AddButton("buy", Make("BuyButton", shop.buyPanel.transform), () => true, game.Buy);
        // An Animator's state is null until set, so every refill is refused until the buy animator
        // reaches the state "Buy".
        Func<bool> buyOpen = () => game.buy.state == "Buy";
        // The life refill is a plain active child. The axe, armour and shield refills are
        // Sections, which start inactive and also need their own section turned on.
        AddButton("refill life", Make("BuyLife", shop.buyPanel.transform), buyOpen, shop.BuyLife);
        shop.buyAxe = Section("refill axe", "BuyAxe", shop.buyPanel, buyOpen, shop.BuyAxe);
        shop.buyArmor = Section("refill armor", "BuyArmor", shop.buyPanel, buyOpen, shop.BuyArmor);
        shop.buyShield = Section("refill shield", "BuyShield", shop.buyPanel, buyOpen, shop.BuyShield);

        game.upgrades = Make("Upgrades", ui).AddComponent<Animator>();
        shop.upgradesPanel = Make("UpgradesPanel", game.upgrades.transform, new Vector3(0, 0, 0), false);
        game.upgradesNewStuff = Make("UpgradesNewStuff", shop.upgradesPanel.transform, new Vector3(0, 0, 0), false);
        // As with buy, this button lives inside the inactive upgradesPanel.
        AddButton("upgrades", Make("UpgradesButton", shop.upgradesPanel.transform), () => true, game.Upgrades);
        Func<bool> upgradesOpen = () => game.upgrades.state == "Upgrades";
        shop.upgradesAxe = Section("upgrade axe", "UpgradesAxe", shop.upgradesPanel, upgradesOpen, shop.AxeUpgrade);
        shop.upgradesArmor = Section("upgrade armor", "UpgradesArmor", shop.upgradesPanel, upgradesOpen, shop.ArmorUpgrade);
        shop.upgradesShield = Section("upgrade shield", "UpgradesShield", shop.upgradesPanel, upgradesOpen, shop.ShieldUpgrade);
        // Upgrade life, like refill life, is active from the start. The other five upgrades are
        // inactive Sections.
        GameObject upgradesLife = Make("UpgradesLife", shop.upgradesPanel.transform);
        AddButton("upgrade life", upgradesLife, upgradesOpen, shop.LifeUpgrade);
        shop.upgradesWind = Section("upgrade wind", "UpgradesWind", shop.upgradesPanel, upgradesOpen, shop.WindUpgrade);
        shop.upgradesRage = Section("upgrade rage", "UpgradesRage", shop.upgradesPanel, upgradesOpen, shop.RageUpgrade);
        // Axe, armour, shield, life, wind, rage: the order that fixes each upgrade's save key and stat.
        foreach (GameObject section in new[] { shop.upgradesAxe, shop.upgradesArmor, shop.upgradesShield, upgradesLife, shop.upgradesWind, shop.upgradesRage })
        {
            // Every upgrade starts at cost 20, cost increase 10 and up increase 5. Its cost label
            // is a Text on the section itself, so Show lists it only while that section is active.
            var upgrade = new Upgrades { cost = 20, costIncrease = 10, upIncrease = 5, costText = section.AddComponent<Text>() };
            // Concatenating with "" turns the cost 20 into the text "20".
            upgrade.costText.text = "" + upgrade.cost;
            shop.upgrades.Add(upgrade);
        }
        // Index 0 is the axe, by the order of the loop above, so only the axe upgrade adds 2
        // instead of 5.
        shop.upgrades[0].upIncrease = 2;

        // Both effects are moved under the UI root. This needs both fields to be set before
        // BuildUI runs.
        control.burninUIParts.transform.parent = ui;
        control.staggerUIParts.transform.parent = ui;
    }

    static void BuildPrefabs(GameManager game)
    {
        foreach (string tree in new[] { "TreeA", "TreeB" })
        {
            // Each tree's capsule is 6 high with its centre raised 3, so it stands from the
            // template's origin upward. The rock below does the same with height 1.5 and centre
            // 0.75.
            game.obs.Add(new Obstacles { Obstacle = Prefab(tree, "Obstacle", new Vector3(0, 3, 0), new Vector3(1.5f, 6, 1.5f), false) });
        }
        game.obs.Add(new Obstacles { Obstacle = Prefab("Rock", "Obstacle", new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, 2), false) });

        game.Coin = Prefab("Coin", "Obstacle", new Vector3(0, 0.5f, 0), new Vector3(0.8f, 0.8f, 0.8f), true);
        game.Coin.AddComponent<CoinManager>();

        // The traps are added in the order Spikes 0, Spring 1, Flames 2. The fire below reaches
        // the flames through index 2, so this order must not change.
        foreach (string name in new[] { "Spikes", "Spring", "Flames" })
        {
            GameObject trap = Prefab(name, "Untagged", new Vector3(0, 0.25f, 0), new Vector3(1.5f, 0.5f, 1.5f), true);
            trap.AddComponent<Animator>();
            game.trap.Add(new Traps { Trap = trap });
        }
        // The fire's reach is marked by a trigger on the particle system's own object.
        GameObject fire = Make("Fire", game.trap[2].Trap.transform);
        AddCollider<CapsuleCollider>(fire, new Vector3(0, 1.5f, 0), new Vector3(1.5f, 3, 1.5f), true);
        // The FlameManager sits on the trap's root but is given the ParticleSystem on the Fire
        // child.
        game.trap[2].Trap.AddComponent<FlameManager>().flames = fire.AddComponent<ParticleSystem>();

        // The equipment pickups are added in the order armour, shield, axe. Of the power-ups, only
        // Life is tagged Obstacle, like the equipment; Wind and Rage stay Untagged.
        foreach (string name in new[] { "Armor", "Shield", "Axe" })
        {
            game.equips.Add(new Equips { Equip = Pickup(name, "Obstacle") });
        }
        game.powerUps.Add(new PU { PowerUp = Pickup("Life", "Obstacle") });
        game.powerUps.Add(new PU { PowerUp = Pickup("Wind", "Untagged") });
        game.powerUps.Add(new PU { PowerUp = Pickup("Rage", "Untagged") });

        for (int i = 0; i < 3; i++)
        {
            // Enemy i+1 gets EnemyType value i, so Enemy1 has value 0.
            GameObject enemy = Prefab("Enemy" + (i + 1), "Obstacle", new Vector3(0, 1, 0), new Vector3(1, 2, 1), false);
            EnemyManager manager = enemy.AddComponent<EnemyManager>();
            manager.current = (EnemyType)i;
            manager.anim = enemy.AddComponent<Animator>();
            // Enemy projectiles start from a point one unit up and one unit forward of the enemy.
            manager.proj = Make("ProjectileOrigin", enemy.transform, new Vector3(0, 1, 1)).transform;
            manager.attackParts = Particles("AttackParts", enemy.transform);
            // AttackClip is wired to this enemy's own Animator and EnemyManager. When a template
            // is instantiated, these references are remapped to the clone's own components.
            AttackClip clip = enemy.AddComponent<AttackClip>();
            clip.anim = manager.anim;
            clip.enemy = manager;
            game.enemies.Add(new Enemies { Enemy = enemy });
        }

        game.Chest = Prefab("Chest", "Obstacle", new Vector3(0, 0.5f, 0), new Vector3(1.5f, 1, 1.5f), true);
        game.Chest.AddComponent<Animator>();
        ChestManager chest = game.Chest.AddComponent<ChestManager>();
        chest.item1 = Make("Item1", game.Chest.transform, new Vector3(-1, 1.5f, 0)).transform;
        chest.item2 = Make("Item2", game.Chest.transform, new Vector3(0, 1.5f, 0)).transform;
        chest.item3 = Make("Item3", game.Chest.transform, new Vector3(1, 1.5f, 0)).transform;
        foreach (string name in new[] { "Armor", "Shield", "Axe" })
        {
            // The chest's three slots hold inactive candidates: armour, shield and axe under
            // item1, life, wind and rage under item2, and a single coin under item3.
            chest.items1.Add(Make(name + "Item", chest.item1, new Vector3(0, 0, 0), false));
        }
        foreach (string name in new[] { "Life", "Wind", "Rage" })
        {
            chest.items2.Add(Make(name + "Item", chest.item2, new Vector3(0, 0, 0), false));
        }
        chest.coinObj = Make("CoinItem", chest.item3, new Vector3(0, 0, 0), false);

        game.Projectile = Prefab("EnemyProjectile", "Untagged", new Vector3(0, 0, 0), new Vector3(0.3f, 0.3f, 0.3f), false);
        // Unlike the pickups, the projectile's collider is solid and it carries a non-kinematic
        // Rigidbody.
        game.Projectile.AddComponent<Rigidbody>();
    }

    static GameObject Make(string name, Transform parent, Vector3 localPosition = new Vector3(), bool active = true)
    {
        var made = new GameObject(name);
        // The parent is set before the local position, so the position is measured from the
        // parent. SetActive comes last, once the object is placed.
        made.transform.parent = parent;
        made.transform.localPosition = localPosition;
        made.SetActive(active);
        return made;
    }

    /// <summary>
    /// The collider type must provide center and size. The player, axe, templates and hut get
    /// capsules; only platform tops get a MeshCollider.
    /// </summary>
    static void AddCollider<T>(GameObject owner, Vector3 center, Vector3 size, bool trigger) where T : Collider, new()
    {
        T collider = owner.AddComponent<T>();
        collider.center = center;
        collider.size = size;
        collider.isTrigger = trigger;
    }

    // A platform's walkable top is a child on the ground layer, at the top of the platform's height.
    static GameObject PlatformObject(string name, bool active)
    {
        GameObject platform = Make(name, null, new Vector3(0, -25, 0), active);
        GameObject top = Make("Top", platform.transform, new Vector3(0, 1, 0));
        top.layer = groundLayer;
        // A slab 0.1 thick whose centre is lowered by 0.05, so its upper face lies exactly at the
        // Top object's own height.
        AddCollider<MeshCollider>(top, new Vector3(0, -0.05f, 0), new Vector3(1, 0.1f, 1), false);
        return platform;
    }

    static GameObject Prefab(string name, string tag, Vector3 center, Vector3 size, bool trigger)
    {
        // Templates stay inactive at the origin, so they take no part in the frame loop.
        // FindObjectsOfType and tag searches skip them as well.
        GameObject prefab = Make(name, null, new Vector3(0, 0, 0), false);
        prefab.tag = tag;
        AddCollider<CapsuleCollider>(prefab, center, size, trigger);
        return prefab;
    }

    static GameObject Pickup(string name, string tag)
    {
        // Each pickup is a unit trigger cube raised 0.5 and carries an EquipsManager.
        GameObject pickup = Prefab(name, tag, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1), true);
        pickup.AddComponent<EquipsManager>();
        return pickup;
    }

    static ParticleSystem Particles(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<ParticleSystem>();
    }

    static Text Label(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    static void AddButton(string command, GameObject owner, Func<bool> shown, Action onClick)
    {
        // Registering a command a second time replaces the earlier button.
        buttons[command] = new Button { gameObject = owner, shown = shown, onClick = onClick };
    }

    static GameObject Section(string command, string name, GameObject panel, Func<bool> shown, Action onClick)
    {
        // A section starts inactive, so its command is refused until something activates it,
        // whatever its shown test says.
        GameObject section = Make(name, panel.transform, new Vector3(0, 0, 0), false);
        AddButton(command, section, shown, onClick);
        return section;
    }

    // The screen as text: each active Text, Image and Animator, then where each active object is.
    public static void Show()
    {
        // FindObjectsOfType returns only components on objects active in the hierarchy, so hidden
        // panels print nothing.
        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine("Text " + text.name + ": \"" + text.text + "\"");
        }
        foreach (Image image in Object.FindObjectsOfType<Image>())
        {
            // Fill is printed with two decimals. The sprite part appears only when a sprite is
            // set.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Image {0}: fill {1:F2}, scale {2}{3}", image.name, image.fillAmount,
                image.transform.localScale, image.sprite == null ? "" : ", sprite " + image.sprite.name));
        }
        foreach (Animator animator in Object.FindObjectsOfType<Animator>())
        {
            // An animator that has no state yet prints "none", followed by each of its bools.
            Console.WriteLine("Animator " + animator.name + ": state " + (animator.state ?? "none")
                + string.Concat(animator.bools.Select(pair => ", " + pair.Key + " " + pair.Value)));
        }
        // Only active roots are printed, because FindObjectsOfType skips inactive ones. Each root
        // then prints its subtree.
        foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            ShowObject(root, "");
        }
    }

    static void ShowObject(Transform shown, string indent)
    {
        ParticleSystem particles = shown.GetComponent<ParticleSystem>();
        // "(playing)" marks an object whose own ParticleSystem is playing.
        Console.WriteLine(indent + shown.name + " at " + shown.position + (particles != null && particles.isPlaying ? " (playing)" : ""));
        for (int i = 0; i < shown.childCount; i++)
        {
            // activeSelf is enough here because the recursion reaches a child only through an
            // active parent.
            if (shown.GetChild(i).gameObject.activeSelf)
            {
                ShowObject(shown.GetChild(i), indent + "  ");
            }
        }
    }
}
