/*
 * Declares five serializable groups that each pair one GameObject with a list of objects.
 * ChestManager spins three item transforms while the game is started and switches reward objects
 * on by list index or the coin directly. ResetAll hides all of them again.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Obstacles
{
    public GameObject Obstacle;
    public List<GameObject> obstacles = new List<GameObject>();
}

[System.Serializable]
public class Traps
{
    public GameObject Trap;
    public List<GameObject> traps = new List<GameObject>();
}

[System.Serializable]
public class PU
{
    public GameObject PowerUp;
    public List<GameObject> PUs = new List<GameObject>();
}

[System.Serializable]
public class Equips
{
    public GameObject Equip;
    public List<GameObject> equips = new List<GameObject>();
}

[System.Serializable]
public class Enemies
{
    public GameObject Enemy;
    public List<GameObject> enemies = new List<GameObject>();
}

public class ChestManager : MonoBehaviour
{
    public Transform item1, item2, item3;
    public List<GameObject> items1 = new List<GameObject>();
    public List<GameObject> items2 = new List<GameObject>();
    public GameObject coinObj;

    void Update()
    {
        if(GameManager.Instance.gameStarted)
        {
            // Each item turns a fixed 4 degrees per frame, so spin speed follows the frame rate.
            item1.Rotate(0, 4, 0);
            item2.Rotate(0, 4, 0);
            item3.Rotate(0, 4, 0);
        }
    }

    public void TurnOnItem1(int item)
    {
        // There is no bounds check: item must be a valid index into items1, or the List indexer
        // throws ArgumentOutOfRangeException; TurnOnItem2 works the same way on items2.
        items1[item].SetActive(true);
    }

    public void TurnOnItem2(int item)
    {
        items2[item].SetActive(true);
    }

    public void TurnOnCoin()
    {
        coinObj.SetActive(true);
    }

    /// <summary>
    /// Hides every object in both lists and the coin, undoing any TurnOn calls.
    /// </summary>
    public void ResetAll()
    {
        for(int i = 0; i < items1.Count; i++)
        {
            items1[i].SetActive(false);
        }

        for (int i = 0; i < items2.Count; i++)
        {
            items2[i].SetActive(false);
        }

        coinObj.SetActive(false);
    }
}
