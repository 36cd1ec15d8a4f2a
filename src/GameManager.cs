/*
 * Builds one level of a run when the scene loads, then tracks score, coins and level progress
 * until the run ends. Start reads saved progress from PlayerPrefs and spawns the platforms first,
 * followed by the end platform and hut. It then scatters obstacles, coins, traps, gear, power-ups,
 * a chest and enemies over those platforms. Every category is pooled the same way: take index 0 of
 * a pool list, instantiating one if the list is empty, activate and place it, then move it into
 * spawnedPlats or spawnedObs. spawnedObs feeds the spacing check for later items, so spawn order
 * matters. GameOver and LevelUp save progress, and scene 0 is reloaded to build the next level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Cleared by Play, so the start button works once per scene load; reloading the scene creates
    /// this component again with true.
    /// </summary>
    private bool canPlay = true;

    /// <summary>
    /// Assigned in Awake, so other scripts reach the manager of the currently loaded scene through
    /// it.
    /// </summary>
    public static GameManager Instance { get; set; }
    /// <summary>
    /// Set by Play and cleared by GameOver and LevelUp; it gates the progress bar and is copied to
    /// the ui animator every frame.
    /// </summary>
    public bool gameStarted;

    //Level fill
    public Transform Player;
    public GameObject LevelUpPanel;
    public Animator levelAnim;
    /// <summary>
    /// Loaded from the "Level" key, which reads as 0 when never saved; it decides which traps,
    /// gear, power-ups, enemies and chest this level contains.
    /// </summary>
    public int Level;
    /// <summary>
    /// Filled in Update as the player's z divided by the hut's z.
    /// </summary>
    public Image levelFill;
    public Text curLevel;
    public Text nextLevel;
    public ParticleSystem levelParts;

    //Score
    private int score;
    /// <summary>
    /// Only raised in SaveScore, and saved at that point.
    /// </summary>
    private int highScore;
    public Text scoreText;
    public Text highScoreText;
    /// <summary>
    /// Shows the amount of the latest ScoreUp as "+n".
    /// </summary>
    public Text scoreIncreaseText;

    //Platforms
    public GameObject Platform;
    /// <summary>
    /// Placed on the end platform, so its z is the finish distance used by the progress bar.
    /// </summary>
    public GameObject Hut;
    /// <summary>
    /// Most recently placed platform; repos places each new platform relative to it, and null means
    /// no platform has been placed yet.
    /// </summary>
    private Transform lastPlat;
    /// <summary>
    /// Pool of inactive platforms; SpawnPlats and SpawnLastPlatform take from index 0 and
    /// instantiate only when it is empty.
    /// </summary>
    public List<GameObject> plats = new List<GameObject>();
    /// <summary>
    /// Active platforms in spawn order; GetObsPos picks from this list, and the end platform is
    /// never added to it.
    /// </summary>
    public List<GameObject> spawnedPlats = new List<GameObject>();
    /// <summary>
    /// Number of random platforms placed before the end platform.
    /// </summary>
    public int platCount;

    //Obs
    public int obsCount;
    /// <summary>
    /// Holds every placed item, not only obstacles, so that each new item keeps its distance from
    /// all earlier ones.
    /// </summary>
    public List<GameObject> spawnedObs = new List<GameObject>();
    /// <summary>
    /// One entry per obstacle kind, each holding a prefab and its own pool.
    /// </summary>
    public List<Obstacles> obs = new List<Obstacles>();

    //Traps
    public int trapCount;
    /// <summary>
    /// Index 0 is used from level 2, index 1 is added from 12 and index 2 from 18.
    /// </summary>
    public List<Traps> trap = new List<Traps>();

    //Power Ups
    public float windChance;
    /// <summary>
    /// Both chances are compared with an integer roll from 0 to 100 inclusive.
    /// </summary>
    public float rageChance;
    public List<PU> powerUps = new List<PU>();

    //Equips list
    public List<Equips> equips = new List<Equips>();

    //Enemies
    public int enemiesCount;
    /// <summary>
    /// Indexed by level in SpawnEnemies; each placed enemy is also registered with the player
    /// controller.
    /// </summary>
    public List<Enemies> enemies = new List<Enemies>();
    public ParticleSystem enemyDeath;


    //Chest
    public GameObject Chest;
    /// <summary>
    /// Pool for the chest prefab.
    /// </summary>
    public List<GameObject> chests = new List<GameObject>();

    //Projectiles
    public GameObject Projectile;
    /// <summary>
    /// Projectiles leave this pool in EnemyAttack; no method here adds them back.
    /// </summary>
    public List<GameObject> projectiles = new List<GameObject>();

    //Coins
    public GameObject Coin;
    /// <summary>
    /// How many coins are scattered at level start, separate from kill coins.
    /// </summary>
    public int coinsCount;
    /// <summary>
    /// Total saved coins, persisted under "takenCoins".
    /// </summary>
    public int takenCoins;
    /// <summary>
    /// Coins picked up in this run; only CoinUp raises it, and it is not saved here.
    /// </summary>
    public int roundCoins;
    public Text coinsText;
    public ParticleSystem coinPick;
    /// <summary>
    /// Coin pool, refilled by CoinUp when a coin is collected.
    /// </summary>
    public List<GameObject> coins = new List<GameObject>();


    //Getting other scripts
    public PlayerController _control;
    public Animator ui;
    public ParticleSystem coinPickParts;

    // Shop
    public Animator buy;
    /// <summary>
    /// Tracks which of the two Buy animations plays next.
    /// </summary>
    private bool buyOpen;
    public Animator upgrades;
    private bool upgradesOpen;
    public GameObject levelNewStuff;
    public GameObject upgradesNewStuff;
    public GameObject buyNewStuff;
    /// <summary>
    /// Persisted as 0 or 1 and shown as a badge until the upgrades panel is opened.
    /// </summary>
    public int upgradesHasNew;
    public int buyHasNew;

    /// <summary>
    /// Awake runs before any Start, so Instance is ready when other scripts start.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Missing keys read as 0, so a first run starts at level 0.
        Level = PlayerPrefs.GetInt("Level");
        takenCoins = PlayerPrefs.GetInt("takenCoins");
        coinsText.text = "" + takenCoins;
        // The level badge appears on the odd levels from 1 to 23.
        if(Level == 1 || Level == 3 || Level == 5 || Level == 7 || Level == 9 || Level == 11 || Level == 13 || Level == 15 ||
            Level == 17 || Level == 19 || Level == 21 || Level == 23)
        {
            levelNewStuff.SetActive(true);
        }

        upgradesHasNew = PlayerPrefs.GetInt("upgradesHasNew", 0);
        buyHasNew = PlayerPrefs.GetInt("buyHasNew", 0);
        if (upgradesHasNew == 1)
        {
            upgradesNewStuff.SetActive(true);
        }
        if (buyHasNew == 1)
        {
            buyNewStuff.SetActive(true);
        }

        // Labels the progress bar with the current level and the one after it.
        curLevel.text = "" + Level;
        nextLevel.text = "" + (Level+1);

        highScore = PlayerPrefs.GetInt("highScore", 0);
        // The saved score carries over between levels: LevelUp stores the running score and
        // GameOver stores 0.
        score = PlayerPrefs.GetInt("score", 0);
        highScoreText.text = "BEST " + highScore;
        scoreText.text = "" + score;
        // Platforms must come first because every later spawn picks a spot from spawnedPlats. Each
        // later spawn also adds to spawnedObs, which the items after it must avoid.
        SpawnPlats();
        SpawnObs();
        SpawnCoins();
        SpawnTraps();
        SpawnEquips();
        SpawnPowerUps();
        SpawnChest();
        SpawnEnemies();
    }
    /// <summary>
    /// Progress example: player at z 30 with the hut at z 60 gives a fill of 0.5.
    /// </summary>
    void Update()
    {
        ui.SetBool("gameStarted", gameStarted);
        ui.SetBool("canPlay", canPlay);
        if(gameStarted)
            levelFill.fillAmount = Player.position.z / Hut.transform.position.z;

    }
    /// <summary>
    /// Each pass takes one pool platform, gives it a random width and depth of 6 to 10, and places
    /// it with repos. Setting lastPlat each pass chains every platform to the one before. The first
    /// if guarantees the pool is non-empty, so the second always runs.
    /// </summary>
    private void SpawnPlats()
    {
        for (int i = 0; i < platCount; i++)
        {
            if (plats.Count == 0)
            {
                GameObject plat = Instantiate(Platform, transform.position, Quaternion.identity);
                plats.Add(plat);
            }
            if (plats.Count > 0)
            {
                float size = Random.Range(6f, 10f);
                Vector3 position = repos(size);
                plats[0].SetActive(true);
                plats[0].transform.position = position;
                plats[0].transform.localScale = new Vector3(size, 10, size);
                // repos for the next platform measures from this one.
                lastPlat = plats[0].transform;
                spawnedPlats.Add(plats[0]);
                plats.Remove(plats[0]);
            }
        }
        // Finishes the course with the fixed end platform and the hut.
        SpawnLastPlatform();
    }

    /// <summary>
    /// Finds the farthest platform by z and puts a fixed 7×7 platform 7.5 units beyond it, with the
    /// hut 10 units higher at the same z. Starting lastZ at 0 works because repos never keeps a
    /// position at z 10 or below. Example: farthest z 40 puts both at z 47.5.
    /// </summary>
    private void SpawnLastPlatform()
    {
        float lastZ = 0;
        for (int i = 0; i < spawnedPlats.Count; i++)
        {
            if (spawnedPlats[i].transform.position.z > lastZ)
            {
                lastZ = spawnedPlats[i].transform.position.z;
                lastPlat = spawnedPlats[i].transform;
            }
        }
        if (plats.Count == 0)
        {
            GameObject plat = Instantiate(Platform, transform.position, Quaternion.identity);
            plats.Add(plat);
        }
        if (plats.Count > 0)
        {
            plats[0].SetActive(true);
            plats[0].transform.position = new Vector3(0, -25, lastPlat.position.z + 7.5f);
            plats[0].transform.localScale = new Vector3(7, 10, 7);
            // The end platform is not added to spawnedPlats, so no items are scattered on it.
            plats.Remove(plats[0]);
            Hut.SetActive(true);
            Hut.transform.position = new Vector3(0, -15, lastPlat.position.z + 7.5f);
        }
    }

    /// <summary>
    /// Draws a random point: x in -9..9, y fixed at -25, and z either 10..12 for the first platform
    /// or within ±8 of lastPlat. A candidate is rejected if its squared distance to any placed
    /// platform is at most 6×size, or if its z is 10 or less. Each rejected pass redraws and widens
    /// the upper z range by step. Example: size 8 gives a limit of 48, so centres closer than about
    /// 6.93 units are redrawn.
    /// </summary>
    Vector3 repos(float size)
    {
        Vector3 pos;
        if (lastPlat == null)
        {
            pos = new Vector3(Random.Range(-9f, 9f), -25, Random.Range(10f, 12f));
        }
        else
        {
            pos = new Vector3(Random.Range(-9f, 9f), -25, lastPlat.position.z + Random.Range(-8f, 8f));
        }
        // Used only as a flag: it gains one entry on the first conflict of a pass, and an empty
        // list ends the loop.
        List<GameObject> validation = new List<GameObject>();
        float step = 0;


        do
        {
            validation.Clear();
            for (int i = 0; i < spawnedPlats.Count; i++)
            {
                if ((spawnedPlats[i].transform.position - pos).sqrMagnitude <= 6 * size || pos.z <= 10)
                {
                    validation.Add(spawnedPlats[i]);
                    if (lastPlat == null)
                    {
                        pos = new Vector3(Random.Range(-9f, 9f), -25, Random.Range(10f, 12f));
                    }
                    else
                    {
                        pos = new Vector3(Random.Range(-9f, 9f), -25, lastPlat.position.z + Random.Range(-8f, 8f + step));
                    }
                    Debug.Log("mudou");
                    break;
                }
            }
            // Growing the forward range by 0.01 each pass lets crowded retries move farther ahead.
            step += 0.01f;
        } while (validation.Count > 0);
        Debug.Log("saiu");
        return pos;
    }

    /// <summary>
    /// Each iteration picks an obstacle kind at random and takes an instance from that kind's pool.
    /// </summary>
    private void SpawnObs()
    {
        for (int i = 0; i < obsCount; i++)
        {
            int rand = Random.Range(0, obs.Count);
            if (obs[rand].obstacles.Count == 0)
            {
                GameObject Obstacle = Instantiate(obs[rand].Obstacle, transform.position, Quaternion.identity);
                obs[rand].obstacles.Add(Obstacle);
            }
            if (obs[rand].obstacles.Count > 0)
            {
                // The names carry the "(Clone)" suffix that Instantiate adds. Both tree kinds are
                // scaled 0.4–0.6, and other obstacles 0.8–1.
                float size = obs[rand].obstacles[0].name == "TreeA(Clone)" || obs[rand].obstacles[0].name == "TreeB(Clone)" ? Random.Range(0.4f, 0.6f) : Random.Range(0.8f, 1);
                Vector3 position = GetObsPos(obs[rand].obstacles[0].GetComponent<CapsuleCollider>());
                obs[rand].obstacles[0].SetActive(true);
                obs[rand].obstacles[0].transform.position = position;
                obs[rand].obstacles[0].transform.localScale = new Vector3(size, size, size);
                // The -90 x tilt matches the prefabs' orientation, and the random z spin varies
                // repeated obstacles.
                obs[rand].obstacles[0].transform.rotation = Quaternion.Euler(-90, 0, Random.Range(0, 360));
                spawnedObs.Add(obs[rand].obstacles[0]);
                obs[rand].obstacles.Remove(obs[rand].obstacles[0]);
            }
        }
    }
    /// <summary>
    /// Picks a random platform and a point on it, using the MeshCollider bounds of the platform's
    /// first child. The point is inset on each side by the item's collider extents times its scale,
    /// and its height is that child's y. Items named Wind, Rage or Chest choose only from the first
    /// half of spawnedPlats, which are the earliest spawned. Example: platform extent 4 and item
    /// extent 0.5 at scale 1 give an x offset in -3.5..3.5.
    /// </summary>
    Vector3 GetObsPos(CapsuleCollider obCol)
    {
        int rand = Random.Range(0, obCol.name == "Wind(Clone)" || obCol.name == "Rage(Clone)" || obCol.name == "Chest(Clone)" ? spawnedPlats.Count / 2 : spawnedPlats.Count);
        var plat = spawnedPlats[rand].transform.GetChild(0).GetComponent<MeshCollider>();
        Vector3 pos = new Vector3(spawnedPlats[rand].transform.position.x +
            Random.Range(-plat.bounds.extents.x + obCol.bounds.extents.x * obCol.transform.localScale.x, plat.bounds.extents.x - obCol.bounds.extents.x * obCol.transform.localScale.x),
            spawnedPlats[rand].transform.GetChild(0).position.y,
            spawnedPlats[rand].transform.position.z +
            Random.Range(-plat.bounds.extents.z + obCol.bounds.extents.z * obCol.transform.localScale.z, plat.bounds.extents.z - obCol.bounds.extents.z * obCol.transform.localScale.z));
        List<GameObject> validation = new List<GameObject>();

        do
        {
            validation.Clear();
            for (int i = 0; i < spawnedObs.Count; i++)
            {
                // 6.5 is a squared distance, so items closer than about 2.55 units to any placed
                // item cause a redraw.
                if ((spawnedObs[i].transform.position - pos).sqrMagnitude <= 6.5f)
                {
                    validation.Add(spawnedObs[i]);
                    rand = Random.Range(0, obCol.name == "Wind(Clone)" || obCol.name == "Rage(Clone)" || obCol.name == "Chest(Clone)" ? spawnedPlats.Count / 2 : spawnedPlats.Count);
                    plat = spawnedPlats[rand].transform.GetChild(0).GetComponent<MeshCollider>();
                    pos = new Vector3(spawnedPlats[rand].transform.position.x +
                        Random.Range(-plat.bounds.extents.x + obCol.bounds.extents.x * obCol.transform.localScale.x, plat.bounds.extents.x - obCol.bounds.extents.x * obCol.transform.localScale.x),
                        spawnedPlats[rand].transform.GetChild(0).position.y,
                        spawnedPlats[rand].transform.position.z +
                        Random.Range(-plat.bounds.extents.z + obCol.bounds.extents.z * obCol.transform.localScale.z, plat.bounds.extents.z - obCol.bounds.extents.z * obCol.transform.localScale.z));
                    Debug.Log("mudou");
                    break;
                }

            }
        } while (validation.Count > 0);
        Debug.Log("saiu");
        return pos;
    }
    /// <summary>
    /// New coins get the Player reference once, when created; pooled coins keep it.
    /// </summary>
    private void SpawnCoins()
    {
        for (int i = 0; i < coinsCount; i++)
        {
            if (coins.Count == 0)
            {
                GameObject coin = Instantiate(Coin, transform.position, Quaternion.identity);
                coin.GetComponent<CoinManager>().Player = Player;
                coins.Add(coin);
            }
            if (coins.Count > 0)
            {
                coins[0].SetActive(true);
                Vector3 position = GetObsPos(coins[0].GetComponent<CapsuleCollider>());
                coins[0].transform.position = position;
                // Adding coins to spawnedObs keeps the traps, gear and enemies placed after them
                // away from coins.
                spawnedObs.Add(coins[0]);
                coins.Remove(coins[0]);
            }
        }
    }

    /// <summary>
    /// Drops a coin where something was destroyed, without the spacing search. Example: destroyed
    /// at (3,-20,40) puts the coin at (3,-15,42.5).
    /// </summary>
    public void SpawnKillCoin(Transform destroyed)
    {
        if (coins.Count == 0)
        {
            GameObject coin = Instantiate(Coin, transform.position, Quaternion.identity);
            coin.GetComponent<CoinManager>().Player = Player;
            coins.Add(coin);
        }
        if (coins.Count > 0)
        {
            coins[0].SetActive(true);
            coins[0].transform.position = new Vector3(destroyed.position.x, -15, destroyed.position.z + 2.5f);
            spawnedObs.Add(coins[0]);
            coins.Remove(coins[0]);
        }
    }

    /// <summary>
    /// Below level 2 the loop still runs trapCount times but places nothing.
    /// </summary>
    private void SpawnTraps()
    {
        for (int i = 0; i < trapCount; i++)
        {
            if (Level >= 2 && Level < 12)
            {
                if (trap[0].traps.Count == 0)
                {
                    GameObject Trap = Instantiate(trap[0].Trap, transform.position, Quaternion.identity);
                    trap[0].traps.Add(Trap);
                }
                if (trap[0].traps.Count > 0)
                {
                    trap[0].traps[0].SetActive(true);
                    Vector3 position = GetObsPos(trap[0].traps[0].GetComponent<CapsuleCollider>());
                    trap[0].traps[0].transform.position = position;
                    spawnedObs.Add(trap[0].traps[0]);
                    trap[0].traps.Remove(trap[0].traps[0]);
                }
            }
            else if (Level >= 12 && Level < 18)
            {
                // The integer Random.Range excludes its upper bound, so this gives 0 or 1 and the
                // 0–2 range below gives 0 to 2.
                int rand = Random.Range(0, 2);
                if (trap[rand].traps.Count == 0)
                {
                    GameObject Trap = Instantiate(trap[rand].Trap, transform.position, Quaternion.identity);
                    trap[rand].traps.Add(Trap);
                }
                if (trap[rand].traps.Count > 0)
                {
                    trap[rand].traps[0].SetActive(true);
                    Vector3 position = GetObsPos(trap[rand].traps[0].GetComponent<CapsuleCollider>());
                    trap[rand].traps[0].transform.position = position;
                    spawnedObs.Add(trap[rand].traps[0]);
                    trap[rand].traps.Remove(trap[rand].traps[0]);
                }
            }
            else if (Level >= 18)
            {
                int rand = Random.Range(0, 3);
                if (trap[rand].traps.Count == 0)
                {
                    GameObject Trap = Instantiate(trap[rand].Trap, transform.position, Quaternion.identity);
                    trap[rand].traps.Add(Trap);
                }
                if (trap[rand].traps.Count > 0)
                {
                    trap[rand].traps[0].SetActive(true);
                    Vector3 position = GetObsPos(trap[rand].traps[0].GetComponent<CapsuleCollider>());
                    trap[rand].traps[0].transform.position = position;
                    spawnedObs.Add(trap[rand].traps[0]);
                    trap[rand].traps.Remove(trap[rand].traps[0]);
                }
            }
        }
    }
    private void SpawnEquips()
    {
        // Each piece of gear first appears for certain at its unlock level (armor 4, axe 10,
        // shield 22) and afterwards with about a 25% or 35% chance, as p runs 0 to 100 inclusive.
        if (Level >= 4)
        {
            int p = Random.Range(0, 101);
            if (p <= 25 || Level == 4)
            {
                if (equips[0].equips.Count == 0)
                {
                    GameObject Armor = Instantiate(equips[0].Equip, transform.position, Quaternion.identity);
                    Armor.GetComponent<EquipsManager>().Player = Player;
                    equips[0].equips.Add(Armor);
                }
                if (equips[0].equips.Count > 0)
                {
                    equips[0].equips[0].SetActive(true);
                    Vector3 position = GetObsPos(equips[0].equips[0].GetComponent<CapsuleCollider>());
                    equips[0].equips[0].transform.position = position;
                    spawnedObs.Add(equips[0].equips[0]);
                    equips[0].equips.Remove(equips[0].equips[0]);
                }
            }
        }
        // Index 1 is the shield entry.
        if (Level >= 22)
        {
            int p = Random.Range(0, 101);
            if (p <= 25 || Level == 22)
            {
                if (equips[1].equips.Count == 0)
                {
                    GameObject Shield = Instantiate(equips[1].Equip, transform.position, Quaternion.identity);
                    Shield.GetComponent<EquipsManager>().Player = Player;
                    equips[1].equips.Add(Shield);
                }
                if (equips[1].equips.Count > 0)
                {
                    equips[1].equips[0].SetActive(true);
                    Vector3 position = GetObsPos(equips[1].equips[0].GetComponent<CapsuleCollider>());
                    equips[1].equips[0].transform.position = position;
                    spawnedObs.Add(equips[1].equips[0]);
                    equips[1].equips.Remove(equips[1].equips[0]);
                }
            }
        }
        // Index 2 is the axe entry; its 0–35 window is the only gear roll wider than 0–25.
        if (Level >= 10)
        {
            int p = Random.Range(0, 101);
            if (p <= 35 || Level == 10)
            {
                if (equips[2].equips.Count == 0)
                {
                    GameObject Axe = Instantiate(equips[2].Equip, transform.position, Quaternion.identity);
                    Axe.GetComponent<EquipsManager>().Player = Player;
                    equips[2].equips.Add(Axe);
                }
                if (equips[2].equips.Count > 0)
                {
                    equips[2].equips[0].SetActive(true);
                    Vector3 position = GetObsPos(equips[2].equips[0].GetComponent<CapsuleCollider>());
                    equips[2].equips[0].transform.position = position;
                    spawnedObs.Add(equips[2].equips[0]);
                    equips[2].equips.Remove(equips[2].equips[0]);
                }
            }
        }
    }
    /// <summary>
    /// Places one life pickup per whole fifth of max life the player is missing. Example: max 100
    /// and current 55 give 45 / 20 = 2.25, floored to 2; at full life none are placed. Wind from
    /// level 6 and rage from level 16 are certain on those levels and rolled against their chances
    /// afterwards.
    /// </summary>
    private void SpawnPowerUps()
    {
        int need = Mathf.FloorToInt((_control.maxLife - _control.curLife) / (_control.maxLife /5f));
        for (int i = 0; i < need; i++)
        {
            //Life
            if (powerUps[0].PUs.Count == 0)
            {
                GameObject Mushroom = Instantiate(powerUps[0].PowerUp, transform.position, Quaternion.identity);
                Mushroom.GetComponent<EquipsManager>().Player = Player;
                powerUps[0].PUs.Add(Mushroom);
            }
            if (powerUps[0].PUs.Count > 0)
            {
                powerUps[0].PUs[0].SetActive(true);
                Vector3 position = GetObsPos(powerUps[0].PUs[0].GetComponent<CapsuleCollider>());
                powerUps[0].PUs[0].transform.position = position;
                spawnedObs.Add(powerUps[0].PUs[0]);
                powerUps[0].PUs.Remove(powerUps[0].PUs[0]);
            }
        }
        if (Level >= 6)
        {
            //Wind
            int q = Random.Range(0, 101);
            // The roll covers 0 to 100, so windChance works as a percentage; Level == 6 makes the
            // first appearance certain.
            if (q <= windChance || Level == 6)
            {
                if (powerUps[1].PUs.Count == 0)
                {
                    GameObject Wind = Instantiate(powerUps[1].PowerUp, transform.position, Quaternion.identity);
                    Wind.GetComponent<EquipsManager>().Player = Player;
                    powerUps[1].PUs.Add(Wind);
                }
                if (powerUps[1].PUs.Count > 0)
                {
                    powerUps[1].PUs[0].SetActive(true);
                    Vector3 position = GetObsPos(powerUps[1].PUs[0].GetComponent<CapsuleCollider>());
                    powerUps[1].PUs[0].transform.position = position;
                    spawnedObs.Add(powerUps[1].PUs[0]);
                    powerUps[1].PUs.Remove(powerUps[1].PUs[0]);
                }
            }
        }
        if (Level >= 16)
        {
            //Rage
            int q = Random.Range(0, 101);
            if (q <= rageChance || Level == 16)
            {
                if (powerUps[2].PUs.Count == 0)
                {
                    GameObject Rage = Instantiate(powerUps[2].PowerUp, transform.position, Quaternion.identity);
                    Rage.GetComponent<EquipsManager>().Player = Player;
                    powerUps[2].PUs.Add(Rage);
                }
                if (powerUps[2].PUs.Count > 0)
                {
                    powerUps[2].PUs[0].SetActive(true);
                    Vector3 position = GetObsPos(powerUps[2].PUs[0].GetComponent<CapsuleCollider>());
                    powerUps[2].PUs[0].transform.position = position;
                    spawnedObs.Add(powerUps[2].PUs[0]);
                    powerUps[2].PUs.Remove(powerUps[2].PUs[0]);
                }
            }
        }

    }

    /// <summary>
    /// Below level 8 no enemies are placed. Every enemy placed is also registered in the player
    /// controller's spawnedEnemies.
    /// </summary>
    private void SpawnEnemies()
    {
        for (int i = 0; i < enemiesCount; i++)
        {
            if (Level >= 8 && Level < 14)
            {
                if (enemies[0].enemies.Count == 0)
                {
                    GameObject Skeleton = Instantiate(enemies[0].Enemy, transform.position, Quaternion.identity);
                    Skeleton.GetComponent<EnemyManager>().Player = Player;
                    enemies[0].enemies.Add(Skeleton);
                }
                if (enemies[0].enemies.Count > 0)
                {
                    enemies[0].enemies[0].SetActive(true);
                    Vector3 position = GetObsPos(enemies[0].enemies[0].GetComponent<CapsuleCollider>());
                    enemies[0].enemies[0].transform.position = position;
                    spawnedObs.Add(enemies[0].enemies[0]);
                    _control.spawnedEnemies.Add(enemies[0].enemies[0].transform);
                    enemies[0].enemies.Remove(enemies[0].enemies[0]);
                }
            }
            else if (Level >= 14 && Level < 20)
            {
                // The exclusive upper bound of Count - 1 leaves out the last entry. Example: with
                // three kinds, levels 14–19 pick only index 0 or 1, and from level 20 all three.
                int rand = Random.Range(0, enemies.Count - 1);
                if (enemies[rand].enemies.Count == 0)
                {
                    GameObject Enemy = Instantiate(enemies[rand].Enemy, transform.position, Quaternion.identity);
                    Enemy.GetComponent<EnemyManager>().Player = Player;
                    enemies[rand].enemies.Add(Enemy);
                }
                if (enemies[rand].enemies.Count > 0)
                {
                    enemies[rand].enemies[0].SetActive(true);
                    Vector3 position = GetObsPos(enemies[rand].enemies[0].GetComponent<CapsuleCollider>());
                    enemies[rand].enemies[0].transform.position = position;
                    spawnedObs.Add(enemies[rand].enemies[0]);
                    _control.spawnedEnemies.Add(enemies[rand].enemies[0].transform);
                    enemies[rand].enemies.Remove(enemies[rand].enemies[0]);
                }
            }
            else if (Level >= 20)
            {
                int rand = Random.Range(0, enemies.Count);
                if (enemies[rand].enemies.Count == 0)
                {
                    GameObject Enemy = Instantiate(enemies[rand].Enemy, transform.position, Quaternion.identity);
                    Enemy.GetComponent<EnemyManager>().Player = Player;
                    enemies[rand].enemies.Add(Enemy);
                }
                if (enemies[rand].enemies.Count > 0)
                {
                    enemies[rand].enemies[0].SetActive(true);
                    Vector3 position = GetObsPos(enemies[rand].enemies[0].GetComponent<CapsuleCollider>());
                    enemies[rand].enemies[0].transform.position = position;
                    spawnedObs.Add(enemies[rand].enemies[0]);
                    _control.spawnedEnemies.Add(enemies[rand].enemies[0].transform);
                    enemies[rand].enemies.Remove(enemies[rand].enemies[0]);
                }
            }
        }
    }

    /// <summary>
    /// Reuses or creates a projectile at origin, then pushes it along dir with force 650 plus an
    /// upward force of 50 so it arcs.
    /// </summary>
    public void EnemyAttack(Vector3 dir, Vector3 origin)
    {
        if (projectiles.Count == 0)
        {
            GameObject proj = Instantiate(Projectile, transform.position, Quaternion.identity);
            projectiles.Add(proj);
        }
        if (projectiles.Count > 0)
        {
            projectiles[0].SetActive(true);
            projectiles[0].transform.position = origin;
            Rigidbody r = projectiles[0].GetComponent<Rigidbody>();
            r.AddForce(dir * 650);
            r.AddForce(Vector3.up * 50);
            projectiles.Remove(projectiles[0]);
        }
    }

    /// <summary>
    /// From level 24 on; the chest is certain on level 24 and then appears on a roll of 0–25.
    /// </summary>
    private void SpawnChest()
    {
        if (Level >= 24)
        {
            int p = Random.Range(0, 101);
            if (p <= 25 || Level == 24)
            {
                if (chests.Count == 0)
                {
                    GameObject Chest = Instantiate(this.Chest, transform.position, Quaternion.identity);
                    chests.Add(Chest);
                }
                if (chests.Count > 0)
                {
                    chests[0].SetActive(true);
                    Vector3 position = GetObsPos(chests[0].GetComponent<CapsuleCollider>());
                    chests[0].transform.position = position;
                    spawnedObs.Add(chests[0]);
                    chests.Remove(chests[0]);
                }
            }
        }
    }
    /// <summary>
    /// Makes two independent rolls from 0 to 100. The first gives gear: 0–15 axe, 16–30 armor,
    /// 31–45 shield. The second gives a pickup: 0–15 life, 16–30 wind, 31–45 rage. The indices
    /// passed to the chest follow the order of the equips and powerUps lists.
    /// </summary>
    public void OpenChest(Vector3 chestPos, ChestManager _chest)
    {
        int rand = Random.Range(0, 101);
        if (rand <= 15)
        {
            _control.GetAxe();
            _chest.TurnOnItem1(2);
        }
        else if (rand > 15 && rand <= 30)
        {
            _control.GetArmor();
            _chest.TurnOnItem1(0);
        }
        else if (rand > 30 && rand <= 45)
        {
            _control.GetShield();
            _chest.TurnOnItem1(1);
        }
        int rand2 = Random.Range(0, 101);
        if (rand2 <= 15)
        {
            _control.GetLife();
            _chest.TurnOnItem2(0);
        }
        else if (rand2 > 15 && rand2 <= 30)
        {
            _control.GetWind();
            _chest.TurnOnItem2(1);
        }
        else if (rand2 > 30 && rand2 <= 45)
        {
            _control.GetRage();
            _chest.TurnOnItem2(2);
        }

        // A third roll of 0–45 gives a coin, and a chest whose first two rolls both gave nothing
        // always gives one. This coin raises takenCoins but not roundCoins.
        if (Random.Range(0, 101) <= 45 || (rand > 45 && rand2 > 45))
        {
            takenCoins++;
            coinsText.text = "" + takenCoins;
            coinPick.transform.position = Player.position;
            coinPick.Play();
            _chest.TurnOnCoin();
        }
    }

    /// <summary>
    /// Counts the coin in both totals, plays the pickup effects at the coin, and puts the coin back
    /// in the pool, inactive, for reuse.
    /// </summary>
    public void CoinUp(GameObject coinObj)
    {
        coinPickParts.Play();
        takenCoins++;
        roundCoins++;
        coinsText.text = "" + takenCoins;
        coinPick.transform.position = coinObj.transform.position;
        coinPick.Play();

        coins.Add(coinObj);
        coinObj.SetActive(false);
    }
    public void ScoreUp(int increase)
    {
        scoreIncreaseText.text = "+" + increase;
        // Layer -1 with time 0 restarts the first state with that name, so rapid gains replay the
        // pop each time.
        ui.Play("ScoreIncrease", -1, 0f);
        score += increase;
        scoreText.text = "" + score;
    }

    /// <summary>
    /// Hides the shop buttons and the best-score label and starts the run; canPlay blocks a second
    /// start before the scene reloads.
    /// </summary>
    public void Play()
    {
        if (!gameStarted && canPlay)
        {
            buy.gameObject.SetActive(false);
            upgrades.gameObject.SetActive(false);
            highScoreText.gameObject.SetActive(false);
            gameStarted = true;
            canPlay = false;
        }
    }
    /// <summary>
    /// Saves stats and coins, then SaveScore(0) records any new high score before resetting the
    /// stored score. Level is unchanged, so the reload after 0.5 s replays the same level.
    /// </summary>
    public void GameOver()
    {
        gameStarted = false;
        GetComponent<AdsManager>().CheckAD();
        _control.FallDamage();
        ui.Play("Fall", -1, 0f);
        _control.SaveStats();
        SaveCoins();
        SaveScore(0);
        StartCoroutine(ReLoad());
    }
    /// <summary>
    /// The half-second delay lets the fall animation start before scene 0 reloads.
    /// </summary>
    IEnumerator ReLoad()
    {
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(0);
    }
    /// <summary>
    /// Raises and saves the level, saves stats and coins, and keeps the running score so it carries
    /// into the next level.
    /// </summary>
    public void LevelUp()
    {
        gameStarted = false;
        GetComponent<AdsManager>().CheckAD();
        Level++;
        // Example: reaching level 5 sets both badges, while levels 7 and 17 set only the upgrades
        // badge.
        if (Level == 2 || Level == 5 || Level == 7 || Level == 11 || Level == 17 || Level == 23)
        {
            upgradesHasNew = 1;
            PlayerPrefs.SetInt("upgradesHasNew", upgradesHasNew);
        }
        if (Level == 2 || Level == 5 || Level == 11 || Level == 23)
        {
            buyHasNew = 1;
            PlayerPrefs.SetInt("buyHasNew", buyHasNew);
        }
        levelParts.Play();
        PlayerPrefs.SetInt("Level", Level);
        _control.SaveStats();
        SaveCoins();
        SaveScore(score);
        StartCoroutine(LevelPanel());
    }
    /// <summary>
    /// Shows the level-up panel half a second after the level is saved.
    /// </summary>
    IEnumerator LevelPanel()
    {
        yield return new WaitForSeconds(0.5f);
        LevelUpPanel.SetActive(true);
        levelAnim.Play("LevelUp", -1, 0);
    }
    /// <summary>
    /// Reloading scene 0 runs Start again, which reads the new Level and builds the next course.
    /// </summary>
    public void NextLevel()
    {
        SceneManager.LoadScene(0);
    }

    public void SaveCoins()
    {
        PlayerPrefs.SetInt("takenCoins", takenCoins);
    }

    /// <summary>
    /// Compares the current score with the high score before replacing it. Example: score 120 and
    /// best 100 with scoreNew 0 save best 120 and score 0.
    /// </summary>
    void SaveScore(int scoreNew)
    {
        if (score > highScore)
        {
            highScore = score;
            PlayerPrefs.SetInt("highScore", highScore);
        }
        score = scoreNew;
        PlayerPrefs.SetInt("score", score);
    }

    /// <summary>
    /// Toggles the shop panel between its open and close animations. The first opening also clears
    /// the saved badge flag and hides the badge.
    /// </summary>
    public void Buy()
    {
        if (!buyOpen)
        {
            buy.Play("Buy", -1, 0);
            if (buyHasNew == 1)
            {
                buyHasNew = 0;
                PlayerPrefs.SetInt("buyHasNew", buyHasNew);
                buyNewStuff.SetActive(false);
            }

            buyOpen = true;
        }
        else
        {
            buy.Play("BuyClose", -1, 0);
            buyOpen = false;
        }
    }
    /// <summary>
    /// Same toggle as Buy, for the upgrades panel and its badge.
    /// </summary>
    public void Upgrades()
    {
        if (!upgradesOpen)
        {
            upgrades.Play("Upgrades", -1, 0);
            if (upgradesHasNew == 1)
            {
                upgradesHasNew = 0;
                PlayerPrefs.SetInt("upgradesHasNew", upgradesHasNew);
                upgradesNewStuff.SetActive(false);
            }
            upgradesOpen = true;
        }
        else
        {
            upgrades.Play("UpgradesClose", -1, 0);
            upgradesOpen = false;
        }
    }
}
