/*
 * Spins an equipment pickup and, once play starts, pulls it toward the player when within about
 * 2.24 units (square root of 5).
 */
using UnityEngine;

public class EquipsManager : MonoBehaviour
{
    public Transform Player;

    void Update()
    {
        transform.Rotate(new Vector3(0, 4, 0));

        if (GameManager.Instance.gameStarted)
        {
            if ((Player.position - transform.position).sqrMagnitude <= 5)
            {
                transform.position = Vector3.MoveTowards(transform.position, Player.position, 8.5f * Time.deltaTime);
            }
        }
    }
}
