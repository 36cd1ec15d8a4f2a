/*
 * Spins a coin and, once play starts, pulls it toward the player within about 2.74 units (square
 * root of 7.5). Touching Player awards 10 score and passes the coin to GameManager.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour
{
    public Transform Player;

    void Update()
    {
        transform.Rotate(new Vector3(0, 4, 0));

        if(GameManager.Instance.gameStarted)
        {
            if ((Player.position - transform.position).sqrMagnitude <= 7.5f)
            {
                transform.position = Vector3.MoveTowards(transform.position, Player.position, 8.5f * Time.deltaTime);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "Player")
        {
            GameManager.Instance.ScoreUp(10);
            GameManager.Instance.CoinUp(gameObject);
        }
    }
}
