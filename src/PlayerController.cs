/*
 * Runs the player of an endless runner. While GameManager reports the game started, Update pushes
 * the body forward at speed, steers it toward the mouse, adds automatic jumps, snaps it toward
 * ground below, and runs the wind and rage power-ups, the burn sway and axe throws. Collisions,
 * triggers and particle hits call ApplyDamage, Stagger, Burn, Spring and the pickup methods. These
 * share the life, armor, shield and axe values and the stagger, burning, spring and hasJumped
 * flags with Update. Stats are read from PlayerPrefs in Awake, scaled into UI bars in Start and
 * written back by SaveStats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Fetched in Start; forward motion, knockback, springs and jumps all go through its velocity
    /// or forces.
    /// </summary>
    Rigidbody body;
    /// <summary>
    /// Layers that the downward rays in isGrounded and platBelow test against.
    /// </summary>
    public LayerMask LayerMask;
    /// <summary>
    /// Set by the automatic jump, stagger, burn, spring and the end of wind, and cleared on
    /// landing; while it is set, leaving the ground adds no new jump.
    /// </summary>
    bool hasJumped;
    /// <summary>
    /// Limits the downward push over a nearby platform to once per airborne phase; a new automatic
    /// jump clears it, and so does the end of wind.
    /// </summary>
    public bool hasForcedDown = false;
    public CameraController _cam;

    public float maxLife;
    /// <summary>
    /// Divided by maxLife to scale the life bar; Update ends the game once it reaches zero or less.
    /// </summary>
    public float curLife;
    public Transform curLifeImage;
    public Transform curArmorImage;
    public Transform curShieldImage;
    public Transform curAxeImage;

    /// <summary>
    /// Both flags take away steering and suppress the automatic jump; burning also cancels a
    /// running stagger.
    /// </summary>
    bool stagger = false;
    bool burning = false;
    /// <summary>
    /// Kept so that a new hit can stop the running timer before starting another.
    /// </summary>
    IEnumerator staggerTimer;
    IEnumerator burnTimer;
    /// <summary>
    /// Set by Spring; cleared on landing once removeSpring is true, or in mid air once no ground
    /// lies within 10 units below.
    /// </summary>
    bool spring = false;
    bool removeSpring = false;
    /// <summary>
    /// Direction of the burn sway and seconds until it flips; used only while burning.
    /// </summary>
    bool moveRight = false;
    float timer = 0f;
    public ParticleSystem burnParts;
    public ParticleSystem stagParts;
    public ParticleSystem trailParts;
    public ParticleSystem landingParts;
    public ParticleSystem armorHit;

    public Animator hands;

    public GameObject Armor;
    public GameObject Shield;
    public GameObject Axe;
    public GameObject AxeThrow;
    public AxeManager _axe;

    public float maxArmor;
    public float curArmor;
    public float maxShield;
    public float curShield;
    public float maxAxe;
    public float curAxe;

    /// <summary>
    /// Wind lasts 10 seconds and rage 7.5; Update counts each timer down and scales the shared
    /// power-up icon by the fraction left.
    /// </summary>
    float maxWindTimer = 10f;
    bool hasWind = false;
    float windTimer = 0f;
    float maxRageTimer = 7.5f;
    bool hasRage = false;
    float rageTimer = 0f;

    public ParticleSystem rageParts;
    public ParticleSystem treeBreak;
    public ParticleSystem rockBreak;
    public ParticleSystem lifePick;

    public Image curPowerUpImage;
    public Sprite rageIm;
    public Sprite windIm;

    /// <summary>
    /// Set by the Hut trigger; lets Update glide a grounded player onto the hut's x and z while the
    /// game is not started.
    /// </summary>
    bool isInHut = false;

    public ParticleSystem getLifeParts;
    public ParticleSystem damageParts;
    public ParticleSystem getPUParts;
    public ParticleSystem PUEndParts;
    public ParticleSystem hitParts;
    public ParticleSystem armorDamageParts;
    public ParticleSystem shieldDamageParts;
    public ParticleSystem axeDamageParts;
    public ParticleSystem burninUIParts;
    public ParticleSystem staggerUIParts;

    public Text gameOverText;

    public float speed;
    /// <summary>
    /// Casts a ray straight down from the player's position; reach is 1 unit during rage, while
    /// Update grows the player toward 1.5 scale, and 0.75 otherwise.
    /// </summary>
    public bool isGrounded()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, hasRage ? 1f : 0.75f, LayerMask))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same downward ray with a 10 unit reach; Update uses it to choose the downward push and to
    /// end a spring.
    /// </summary>
    public bool platBelow()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, 10f, LayerMask))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads saved stats before Start builds the bars; life defaults to full and equipment to
    /// empty, and each equipment model is shown only when its value is above zero.
    /// </summary>
    private void Awake()
    {
        curLife = PlayerPrefs.GetFloat("curLife", maxLife);
        curArmor = PlayerPrefs.GetFloat("curArmor", 0f);
        curShield = PlayerPrefs.GetFloat("curShield", 0f);
        curAxe = PlayerPrefs.GetFloat("curAxe", 0f);

        if (curArmor > 0)
        {
            Armor.SetActive(true);
        }

        if (curShield > 0)
        {
            Shield.SetActive(true);
        }

        if (curAxe > 0)
        {
            Axe.SetActive(true);
        }
    }

    /// <summary>
    /// Each bar is scaled to current over max: 60 of 100 life gives 0.6. The Vector2 converts to a
    /// scale with z set to 0.
    /// </summary>
    void Start()
    {
        body = GetComponent<Rigidbody>();
        float life = curLife / maxLife;
        curLifeImage.localScale = new Vector2(life, life);

        float armor = curArmor / maxArmor;
        curArmorImage.localScale = new Vector2(armor, armor);

        float shield = curShield / maxShield;
        curShieldImage.localScale = new Vector2(shield, shield);

        float axe = curAxe / maxAxe;
        curAxeImage.localScale = new Vector2(axe, axe);
    }

    void Update()
    {
        // Animator flags are updated every frame, even before the game starts.
        hands.SetBool("GameStarted", GameManager.Instance.gameStarted);
        hands.SetBool("Grounded", isGrounded());
        if (GameManager.Instance.gameStarted) //everything update has to do with game playing only
        {
            //death and fall conditions
            if (transform.position.y < -20 || curLife <= 0)
            {
                GameManager.Instance.GameOver();
            }
            // Only z velocity is overwritten, so x and y keep what forces and gravity give them.
            body.velocity = new Vector3(body.velocity.x, body.velocity.y, speed); //move forward

            //if current PU is wind
            //move player down and object up
            //Rotate props around while moving a little faster
            //move object down when wind runs out
            if (hasWind)
            {
                // Gravity is off during wind, so the player is lifted at speed units per second
                // until y reaches -5 and then held there with x and y velocity zeroed.
                if (transform.position.y < -5)
                {
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, -5, transform.position.z), (speed) * Time.deltaTime);
                }
                else
                {
                    body.velocity = new Vector3(0, 0, body.velocity.z);
                }

                // Collectibles are found by their clone names among every Obstacle-tagged object,
                // each frame; during wind they rise to y -5 to meet the player.
                foreach(GameObject obj in GameObject.FindGameObjectsWithTag("Obstacle"))
                {
                    if(obj.name == "Coin(Clone)" ||
                        obj.name == "Chest(Clone)" ||
                        obj.name == "Shield(Clone)" ||
                        obj.name == "Armor(Clone)" ||
                        obj.name == "Axe(Clone)" ||
                        obj.name == "Life(Clone)" )
                    {
                        if(obj.transform.position.y < -5)
                        {
                            obj.transform.position = Vector3.MoveTowards(obj.transform.position, new Vector3(obj.transform.position.x, -5, obj.transform.position.z), (speed) * Time.deltaTime);
                        }
                    }
                }

                // Example: with 4 of 10 seconds left the icon is scaled to 0.4.
                if (windTimer > 0)
                {
                    windTimer -= Time.deltaTime;
                    float percentOfTime = windTimer / maxWindTimer;
                    curPowerUpImage.transform.localScale = new Vector3(percentOfTime, percentOfTime, percentOfTime);
                }
                else
                {
                    // When wind ends gravity returns and hasJumped is set, so the fall adds no
                    // automatic jump and the next landing plays the landing particles.
                    PUEndParts.Play();
                    hasJumped = true;
                    hasForcedDown = false;
                    hasWind = false;
                    body.useGravity = true;
                    windTimer = 0;
                    curPowerUpImage.transform.localScale = new Vector3(0, 0, 0);
                }
            }
            else
            {
                // Outside wind, any collectible above y -15 sinks back down to it.
                foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Obstacle"))
                {
                    if (obj.name == "Coin(Clone)" ||
                        obj.name == "Chest(Clone)" ||
                        obj.name == "Shield(Clone)" ||
                        obj.name == "Armor(Clone)" ||
                        obj.name == "Axe(Clone)" ||
                        obj.name == "Life(Clone)")
                    {
                        if (obj.transform.position.y > -15)
                        {
                            obj.transform.position = Vector3.MoveTowards(obj.transform.position, new Vector3(obj.transform.position.x, -15, obj.transform.position.z), (speed) * Time.deltaTime);
                        }
                    }
                }
            }

            //if current PU is rage
            //Increase size a bit
            //decrease curPUTime
            //if curPUTime is 0, end rage
            if (hasRage)
            {
                // Grows toward 1.5 scale at speed units per second; once rage ends the else branch
                // shrinks the player back to 1.
                if (transform.localScale.x < 1.5f)
                {
                    transform.localScale = Vector3.MoveTowards(transform.localScale, new Vector3(1.5f,1.5f,1.5f), speed * Time.deltaTime);
                }

                // Rage particles restart whenever they stop, until rage ends.
                if(!rageParts.isPlaying)
                {
                    rageParts.Play();
                }

                if (rageTimer > 0)
                {
                    rageTimer -= Time.deltaTime;
                    float percentOfTime = rageTimer / maxRageTimer;
                    curPowerUpImage.transform.localScale = new Vector3(percentOfTime, percentOfTime, percentOfTime);
                }
                else
                {
                    PUEndParts.Play();
                    rageTimer = 0;
                    curPowerUpImage.transform.localScale = new Vector3(0, 0, 0);
                    hasRage = false;
                }
            }
            else
            {
                if (rageParts.isPlaying)
                {
                    rageParts.Stop();
                }
                if (transform.localScale.x > 1f)
                {
                    transform.localScale = Vector3.MoveTowards(transform.localScale, new Vector3(1f, 1f, 1f), speed * Time.deltaTime);
                }
            }

            //mouse movement conditions
            //move left and right in the forward direction
            //rotate player to added direction
            if (Input.GetMouseButton(0))
            {
                // The pointer is projected into the world at 85 times the near clip plane depth;
                // only its x is used.
                Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane * 85)); 
                if (!stagger && !burning)
                {
                    // The lean is 7.5 degrees per unit of horizontal offset, clamped to ±45: an
                    // offset of 4 gives 30, and an offset of 8 gives 60, which is clamped to 45.
                    float xRot = (pos.x - transform.position.x) * 7.5f > 45f ? 45f : ((pos.x - transform.position.x) * 7.5f < -45f ? -45f : ((pos.x - transform.position.x) * 7.5f));
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, xRot, 0), Time.deltaTime * speed * 10);
                    // Lateral speed is speed on the ground and speed/1.5 in the air, so 6 becomes
                    // 4.
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(pos.x, transform.position.y, transform.position.z), (isGrounded() ? speed : speed / 1.5f) * Time.deltaTime);
                }
                else
                {
                    // While staggered or burning the player cannot steer and turns back to face
                    // forward.
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * speed * 10);
                }
            }
            else
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * speed * 10);
            }

            //Sway player left and right every 0.2 to 0.3 seconds if burning only
            if (burning)
            {
                // A burn cancels a running stagger: its timer is stopped and the knockback's x
                // velocity removed, so the sway takes over.
                if(stagger)
                {
                    if (staggerTimer != null)
                    {
                        StopCoroutine(staggerTimer);
                    }
                    body.velocity = new Vector3(0, body.velocity.y, body.velocity.z);
                    stagger = false;
                    stagParts.Stop();
                    staggerUIParts.Stop();
                }

                // Translate works in local space, so the sway follows the player's facing.
                if (moveRight)
                {
                    transform.Translate(Vector3.right * (isGrounded() ? speed : speed / 1.5f) * Time.deltaTime);
                }
                else
                {
                    transform.Translate(-Vector3.right * (isGrounded() ? speed : speed / 1.5f) * Time.deltaTime);
                }

                // When the countdown reaches zero the direction flips and a new interval of 0.2 to
                // 0.3 seconds is drawn.
                if (timer > 0)
                {
                    timer -= Time.deltaTime;
                } //if statement because we need to decide what to do in this frame
                else
                {
                    if (moveRight)
                    {
                        moveRight = false;
                    }
                    else
                    {
                        moveRight = true;
                    }
                    timer = Random.Range(0.2f, 0.3f);
                }
            }

            //jumping conditions
            if (!isGrounded())
            {
                // Running off an edge with no jump in progress adds one upward force of 1000;
                // stagger, burn, wind and spring suppress it.
                if (!hasJumped && !stagger && !burning && !hasWind && !spring) //if not grounded and not jumped and we can move
                {
                    body.AddForce(Vector3.up * 1000); //get him on jump
                    hasJumped = true; //he has jumped
                    hasForcedDown = false;
                }

                // With ground within 10 units below, vertical velocity is zeroed and a downward
                // force applied, once per airborne phase; wind and spring skip this.
                if (platBelow() && !hasWind && !hasForcedDown && !spring)
                {
                    body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
                    body.AddForce(-Vector3.up * 1000);
                    hasForcedDown = true;
                }
                

                // A spring ends in mid air once no ground is within 10 units below.
                if(spring && !platBelow())
                {
                    removeSpring = false;
                    spring = false;
                }

                // The trail emits 1.5 per unit of distance in the air and 0.5 on the ground.
                var TPModule = trailParts.emission;
                TPModule.rateOverDistance = 1.5f;
            }
            else
            {
                var TPModule = trailParts.emission;
                TPModule.rateOverDistance = 0.5f;

                // Landing after a jump plays particles and clears hasJumped, which re-arms the
                // automatic jump; stagger, burn and spring keep it set until they end.
                if (hasJumped && !stagger && !burning && !spring) //if grounded and was in air
                {
                    landingParts.Play();
                    hasJumped = false; //he can jump when in air
                }

                // removeSpring turns true only 0.25 seconds after Spring, so the spring is not
                // cleared while the player is still on the launch pad.
                if(spring && removeSpring)
                {
                    removeSpring = false;
                    spring = false;
                }
            }

            // Needs an axe, no thrown axe active and free movement. Each listed enemy within a
            // squared distance of 60 (about 7.7 units) sets the target, so with several in range
            // the last in list order is aimed at.
            if(curAxe > 0 && !AxeThrow.activeSelf && !burning && !stagger)
            {
                foreach (Transform enemy in spawnedEnemies)
                {
                    float dis = (transform.position - enemy.position).sqrMagnitude;
                    if (dis <= 60)
                    {
                        hands.Play("Throw", -1, 0f);
                        AxeThrow.SetActive(true);
                        _axe.target = enemy;
                        AxeThrow.transform.position = Axe.transform.position;
                        Axe.SetActive(false);
                    }
                }
            }

        }
        else if(isInHut && isGrounded() && transform.position != new Vector3(GameManager.Instance.Hut.transform.position.x, transform.position.y, GameManager.Instance.Hut.transform.position.z))
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(GameManager.Instance.Hut.transform.position.x, transform.position.y, GameManager.Instance.Hut.transform.position.z), speed * Time.deltaTime);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // During rage any Obstacle hit scores 15, spawns a coin and is deactivated; its name picks
        // the tree, rock or enemy effect.
        if(collision.transform.tag == "Obstacle" && hasRage)
        {
            _cam.ShakeCamera(0.2f, 0.5f);
            GameManager.Instance.ScoreUp(15);
            GameManager.Instance.SpawnKillCoin(collision.transform);
            if (collision.transform.name == "TreeA(Clone)" || collision.transform.name == "TreeB(Clone)")
            {
                treeBreak.transform.position = collision.transform.position;
                treeBreak.Play();
            }
            if(collision.transform.name == "Rock(Clone)")
            {
                rockBreak.transform.position = collision.transform.position;
                rockBreak.Play();
            }
            if(collision.transform.name == "Enemy1(Clone)" || collision.transform.name == "Enemy2(Clone)" || collision.transform.name == "Enemy3(Clone)")
            {
                GameManager.Instance.enemyDeath.transform.position = collision.transform.position;
                GameManager.Instance.enemyDeath.Play();
            }
            collision.gameObject.SetActive(false);
        }
        // A projectile stops the player. Unless raging, it deals 2 and then burns; damage comes
        // first, so a hit that empties the last shield also lets Burn start. The projectile is
        // deactivated and handed to GameManager.Instance.projectiles.
        if(collision.transform.name == "EnemyProjectile(Clone)")
        {
            body.velocity = new Vector3(0f, 0f, 0f);
            if (!hasRage)
            {
                ApplyDamage(2f);
                Burn();
            }
            GameManager.Instance.projectiles.Add(collision.gameObject);
            collision.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// After 0.25 seconds marks the spring as removable; Update clears it on the next grounded
    /// frame.
    /// </summary>
    IEnumerator RemoveSpring()
    {
        yield return new WaitForSeconds(0.25f);
        removeSpring = true;
    }

    /// <summary>
    /// Triggers are matched by object name. Hazards play their animation even during rage but skip
    /// their damage and effect then.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if(other.name == "Spring(Clone)")
        {
            other.GetComponent<Animator>().Play("Spring", -1, 0f);
            if (!hasRage)
            {
                Spring();
            }
        }
        if (other.name == "Spikes(Clone)")
        {
            other.GetComponent<Animator>().Play("Spikes", -1, 0f);
            if(!hasRage)
            {
                ApplyDamage(6);
                Stagger(other.transform);
            }
        }
        if (other.name == "Flames(Clone)")
        {
            other.GetComponent<Animator>().Play("Flames", -1, 0f);
            if (!hasRage)
            {
                ApplyDamage(5);
                Burn();
            }
        }
        // Pickups go into GameManager lists at fixed indexes: equips 0 armor, 1 shield and 2 axe;
        // powerUps 0 life, 1 wind and 2 rage.
        if (other.name == "Armor(Clone)")
        {
            GetArmor();
            GameManager.Instance.ScoreUp(5);

            GameManager.Instance.equips[0].equips.Add(other.gameObject);
            other.gameObject.SetActive(false);
        }
        if (other.name == "Shield(Clone)")
        {
            GetShield();
            GameManager.Instance.ScoreUp(5);

            GameManager.Instance.equips[1].equips.Add(other.gameObject);
            other.gameObject.SetActive(false);
        }
        if (other.name == "Axe(Clone)")
        {
            GetAxe();
            GameManager.Instance.ScoreUp(5);

            GameManager.Instance.equips[2].equips.Add(other.gameObject);
            other.gameObject.SetActive(false);
        }
        if (other.name == "Life(Clone)")
        {
            GetLife();
            GameManager.Instance.ScoreUp(5);
            GameManager.Instance.powerUps[0].PUs.Add(other.gameObject);
            other.gameObject.SetActive(false);
        }
        if (other.name == "Wind(Clone)")
        {
            GetWind();
            GameManager.Instance.ScoreUp(5);
            GameManager.Instance.powerUps[1].PUs.Add(other.gameObject);
            other.gameObject.SetActive(false);
        }
        if (other.name == "Rage(Clone)")
        {
            GetRage();
            GameManager.Instance.ScoreUp(5);
            GameManager.Instance.powerUps[2].PUs.Add(other.gameObject);
            other.gameObject.SetActive(false);
        }
        // The chest scores 10 and is opened through GameManager but is not deactivated here.
        if (other.name == "Chest(Clone)")
        {
            GameManager.Instance.ScoreUp(10);
            other.GetComponent<Animator>().Play("Chest", -1, 0f);
            GameManager.Instance.OpenChest(other.transform.position, other.GetComponent<ChestManager>());
        }
        // Clears every status effect and its particles, scores and levels up only while the game
        // runs, then stops the player and pushes it down.
        if(other.name == "Hut")
        {
            burning = false;
            stagger = false;
            spring = false;

            if (burnParts.isPlaying)
            {
                burnParts.Stop();
            }
            if(burninUIParts.isPlaying)
            {
                burninUIParts.Stop();
            }
            if(stagParts.isPlaying)
            {
                stagParts.Stop();
            }
            if(staggerUIParts.isPlaying)
            {
                staggerUIParts.Stop();
            }
            
            if (GameManager.Instance.gameStarted)
            {
                GameManager.Instance.ScoreUp(15);
                GameManager.Instance.LevelUp();
            }
            
            isInHut = true;
            body.velocity = new Vector3(0f, 0f, 0f);
            body.AddForce(-Vector3.up * 1000);
        }
    }

    /// <summary>
    /// Only a player with no shield, no armor and no rage staggers. After x and y velocity are
    /// zeroed, a force of 800 pushes away from obj on x, and WaitStagger ends the stagger after 0.5
    /// seconds.
    /// </summary>
    public void Stagger(Transform obj)
    {
        if (curShield <= 0 && curArmor <= 0 && !hasRage)
        {
            stagger = true;
            hasJumped = true;
            stagParts.Play();
            staggerUIParts.Play();
            // The running timer is stopped so that it can't end the new stagger early.
            if (staggerTimer != null)
            {
                StopCoroutine(staggerTimer);
            }
            staggerTimer = WaitStagger();
            StartCoroutine(staggerTimer);
            body.velocity = new Vector3(0, 0, body.velocity.z);
            if (transform.position.x > obj.position.x)
            {
                body.AddForce(Vector3.right * 800);
            }
            else
            {
                body.AddForce(-Vector3.right * 800);
            }
        }
    }

    /// <summary>
    /// Zeroes vertical velocity before the upward force of 800, so the launch does not depend on
    /// the falling speed.
    /// </summary>
    public void Spring()
    {
        if(!hasRage)
        {
            StartCoroutine(RemoveSpring());
            spring = true;
            hasJumped = true;
            body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
            body.AddForce(Vector3.up * 800);
        }
    }

    /// <summary>
    /// Same protection rule as Stagger. Restarting the 0.75 second WaitBurn lets repeated hits
    /// extend the burn, and hasJumped blocks an automatic jump while burning.
    /// </summary>
    public void Burn()
    {
        if (curShield <= 0 && curArmor <= 0 && !hasRage)
        {
            burning = true;
            burnParts.Play();
            burninUIParts.Play();
            if (burnTimer != null)
            {
                StopCoroutine(burnTimer);
            }
            burnTimer = WaitBurn();
            StartCoroutine(burnTimer);
            hasJumped = true;
        }
    }

    /// <summary>
    /// After 0.5 seconds clears the knockback's x velocity, the stagger flag and its particles.
    /// </summary>
    IEnumerator WaitStagger()
    {
        yield return new WaitForSeconds(0.5f);
        body.velocity = new Vector3(0, body.velocity.y, body.velocity.z);
        stagger = false;
        stagParts.Stop();
        staggerUIParts.Stop();
    }

    /// <summary>
    /// Particles from an object named Fire deal 1 and start the same burn as Burn, but leave
    /// hasJumped unchanged. Damage comes first, so the protection check sees the reduced shield and
    /// armor.
    /// </summary>
    void OnParticleCollision(GameObject other)
    {
        if (other.name == "Fire" && !hasRage)
        {
            ApplyDamage(1);
            if (curShield <= 0 && curArmor <= 0)
            {
                burning = true;
                burnParts.Play();
                burninUIParts.Play();
                if (burnTimer != null)
                {
                    StopCoroutine(burnTimer);
                }
                burnTimer = WaitBurn();
                StartCoroutine(burnTimer);
            }
        }
    }

    /// <summary>
    /// Ends the burn after 0.75 seconds unless a newer hit has stopped this coroutine and started
    /// another.
    /// </summary>
    IEnumerator WaitBurn()
    {
        yield return new WaitForSeconds(0.75f);
        burning = false;
        burnParts.Stop();
        burninUIParts.Stop();
    }

    /// <summary>
    /// Shield takes the whole hit; with no shield, armor and life each take half; with neither,
    /// life takes all. Example: 6 damage on 2 armor takes 3 life and drives armor to -1, which is
    /// clamped to 0 and hides the model; the excess does not reach life. All four bars are then
    /// rescaled.
    /// </summary>
    public void ApplyDamage(float damage)
    {
        _cam.ShakeCamera(0.15f, 0.4f);
        if (curShield <= 0)
        {
            hitParts.Play();
            damageParts.Play();
            if (curArmor <= 0)
            {
                curLife -= damage;
            }
            else
            {
                armorDamageParts.Play();
                armorHit.Play();
                curLife -= (damage / 2);
                curArmor -= (damage / 2);
                if(curArmor <= 0)
                {
                    curArmor = 0;
                    Armor.SetActive(false);
                }
            }
        }
        else
        {
            shieldDamageParts.Play();
            hands.Play("Block", -1, 0f);
            armorHit.Play();
            curShield -= damage;
            if (curShield <= 0)
            {
                curShield = 0;
                Shield.SetActive(false);
            }
        }

        float life = curLife / maxLife;
        curLifeImage.localScale = new Vector2(life, life);

        float armor = curArmor / maxArmor;
        curArmorImage.localScale = new Vector2(armor, armor);

        float shield = curShield / maxShield;
        curShieldImage.localScale = new Vector2(shield, shield);

        float axe = curAxe / maxAxe;
        curAxeImage.localScale = new Vector2(axe, axe);
    }

    /// <summary>
    /// Pickups set the value and bar straight to full, whatever was left before.
    /// </summary>
    public void GetAxe()
    {
        Axe.SetActive(true);
        curAxeImage.localScale = new Vector2(1, 1);
        curAxe = maxAxe;
    }

    public void GetArmor()
    {
        Armor.SetActive(true);
        curArmorImage.localScale = new Vector2(1, 1);
        curArmor = maxArmor;
    }

    public void GetShield()
    {
        Shield.SetActive(true);
        curShieldImage.localScale = new Vector2(1, 1);
        curShield = maxShield;
    }

    /// <summary>
    /// Heals a fifth of maxLife, capped: with maxLife 100, life 90 becomes 110 and then 100.
    /// </summary>
    public void GetLife()
    {
        getLifeParts.Play();
        lifePick.Play();
        curLife += (maxLife / 5);
        if(curLife >= maxLife)
        {
            curLife = maxLife;
        }
        float life = curLife / maxLife;
        curLifeImage.localScale = new Vector2(life, life);
    }

    /// <summary>
    /// Turns gravity off and stops vertical and sideways motion; Update holds the player at y -5
    /// and restores gravity when windTimer runs out. A second pickup restarts the 10 seconds.
    /// </summary>
    public void GetWind()
    {
        getPUParts.Play();
        hasWind = true;
        windTimer = maxWindTimer;
        body.useGravity = false;
        body.velocity = new Vector3(0, 0, body.velocity.z);
        curPowerUpImage.sprite = windIm;
        curPowerUpImage.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Only sets the flag, timer and icon; growth, particles and the end of rage happen in Update.
    /// A second pickup restarts the 7.5 seconds.
    /// </summary>
    public void GetRage()
    {
        getPUParts.Play();
        hasRage = true;
        rageTimer = maxRageTimer;
        curPowerUpImage.sprite = rageIm;
        curPowerUpImage.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Refills life and empties all equipment; bars and models are not updated here.
    /// </summary>
    private void ResetAll()
    {
        curLife = maxLife;
        curArmor = 0;
        curShield = 0;
        curAxe = 0;
    }

    /// <summary>
    /// Takes a fifth of maxLife and a fifth of each equipment maximum still above zero, then clamps
    /// them at zero. The message uses life before the reset: with maxLife 100 and life 20, life
    /// reaches 0, the text reads "Game Over" and ResetAll refills life.
    /// </summary>
    public void FallDamage()
    {
        curLife -= (maxLife / 5);
        damageParts.Play();
        gameOverText.text = curLife > 0 ? "You Fell!" : "Game Over";
        if (curArmor > 0)
        {
            curArmor -= (maxArmor / 5);
            armorDamageParts.Play();
        }
        if (curShield > 0)
        {
            curShield -= (maxShield / 5);
            shieldDamageParts.Play();
        }
        if (curAxe > 0)
        {
            curAxe -= (maxAxe / 5);
            axeDamageParts.Play();
        }
        if(curArmor <= 0)
        {
            curArmor = 0;
        }
        if (curShield <= 0)
        {
            curShield = 0;
        }
        if (curAxe <= 0)
        {
            curAxe = 0;
        }
        if (curLife <= 0)
        {
            ResetAll();
        }
    }

    /// <summary>
    /// Writes the four values under the same keys Awake reads.
    /// </summary>
    public void SaveStats()
    {
        PlayerPrefs.SetFloat("curLife", curLife);
        PlayerPrefs.SetFloat("curArmor", curArmor);
        PlayerPrefs.SetFloat("curShield", curShield);
        PlayerPrefs.SetFloat("curAxe", curAxe);
    }

    /// <summary>
    /// Filled outside this class; Update scans it for axe targets.
    /// </summary>
    public List<Transform> spawnedEnemies = new List<Transform>(); //for finding enemies
}
