/*
 * Drives one enemy of three kinds. While play runs and it is not attacking, it turns toward the
 * player on the horizontal plane. When the player is in range and the cooldown is zero, it starts
 * an attack, sets a cooldown and clears attacking after a delay that depends on its kind. Attack,
 * called from the animation, deals damage or fires a projectile, and an AxeThrow trigger kills the
 * enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    public EnemyType current;
    public Transform Player;
    public bool attacking;
    /// <summary>
    /// Cooldown in seconds, where 0 means ready; it counts down each frame and snaps to 0.
    /// </summary>
    float attackTimer;
    public Animator anim;
    public Transform proj;
    public ParticleSystem attackParts;

    void Update()
    {
        anim.SetBool("attacking", attacking);

        if(GameManager.Instance.gameStarted)
        {
            if(!attacking)
            {
                // Kind three aims 2.5 units further along z than the player, and the zero y keeps
                // the rotation level.
                Quaternion temp = Quaternion.LookRotation(new Vector3(Player.position.x - transform.position.x, 0, Player.position.z + (current == EnemyType.three ? 2.5f : 0) - transform.position.z));
                transform.rotation = Quaternion.Slerp(transform.rotation, temp, (current == EnemyType.three ? 7.5f : 5f) * Time.deltaTime);
            }

            if (!attacking && attackTimer == 0)
            {
                #region COMBAT
                // Squared ranges are 10, 12 and 45 for kinds one, two and three, about 3.2, 3.5
                // and 6.7 units.
                if ((transform.position - Player.position).sqrMagnitude <= (current == EnemyType.one ? 10 : current == EnemyType.two ? 12 : 45))
                {
                    attacking = true;

                    if(current == EnemyType.one)
                    {
                        attackParts.Play();
                    }

                    // Cooldowns of 1, 0.9 or 0.75 seconds each exceed the matching FinishAttack
                    // delay (0.9, 0.75, 0.5), so attacking clears before the next attack can
                    // start.
                    attackTimer = current == EnemyType.one ? 1 : current == EnemyType.two ? 0.9f : 0.75f;

                    StartCoroutine(FinishAttack());

                    Debug.Log("ATTACK");
                }
                #endregion
            }

            if(attackTimer > 0)
            {
                attackTimer -= Time.deltaTime;
            }
            else
            {
                attackTimer = 0;
            }
        }
    }

    IEnumerator FinishAttack()
    {
        yield return new WaitForSeconds(current == EnemyType.one ? 0.9f : current == EnemyType.two ? 0.75f : 0.5f);
        attacking = false;
    }

    #region ANIMATION

    public void Attack()
    {
        if (current == EnemyType.two || current == EnemyType.three)
        {
            attackParts.Play();
        }

        if (current == EnemyType.three)
        {
            GameManager.Instance.EnemyAttack(transform.forward, proj.position);
        }
        else
        {
            // A melee hit lands only if the player is still within squared range 8 or 10 when the
            // animation fires.
            if ((transform.position - Player.position).sqrMagnitude <= (current == EnemyType.one ? 8 : 10))
            {
                var _control = Player.GetComponent<PlayerController>();

                _control.ApplyDamage(current == EnemyType.one ? 7.5f : current == EnemyType.two ? 5f : 3f);

                if (current == EnemyType.one)
                {
                    _control.Stagger(transform);
                }

                if (current == EnemyType.two)
                {
                    _control.Spring();
                }
            }
        }
    }
    #endregion

    private void OnTriggerEnter(Collider other)
    {
        if(other.name == "AxeThrow")
        {
            // The death effect moves to this spot before playing, so GameManager's single
            // enemyDeath effect serves every enemy.
            GameManager.Instance.enemyDeath.transform.position = transform.position;
            GameManager.Instance.enemyDeath.Play();
            GameManager.Instance.SpawnKillCoin(transform);
            gameObject.SetActive(false);
        }
    }
}
