using System.Collections;
using UnityEngine;

// Plays the part of the enemies' attack clip: when the animator starts the attack, the clip's event
// calls EnemyManager.Attack partway through the swing.
public class AttackClip : MonoBehaviour
{
    public Animator anim;
    public EnemyManager enemy;
    public float eventTime = 0.3f;
    bool swinging;

    void Update()
    {
        bool attacking = anim.bools.TryGetValue("attacking", out bool value) && value;
        if (attacking && !swinging)
        {
            StartCoroutine(Swing());
        }
        swinging = attacking;
    }

    IEnumerator Swing()
    {
        yield return new WaitForSeconds(eventTime);
        enemy.Attack();
    }
}
