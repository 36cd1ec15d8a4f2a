/*
 * Plays the flames at random intervals of 3.5 to 5 seconds, counting down only while the game is
 * started. PlayFlames can also be called directly.
 */
using UnityEngine;

public class FlameManager : MonoBehaviour
{
    public ParticleSystem flames;
    float timer;

    void Start()
    {
        timer = Random.Range(3.5f, 5f);
    }

    void Update()
    {
        if(GameManager.Instance.gameStarted)
        {
            if(timer > 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                PlayFlames();
                timer = Random.Range(3.5f, 5f);
            }
        }
    }

    public void PlayFlames()
    {
        flames.Play();
    }
}
