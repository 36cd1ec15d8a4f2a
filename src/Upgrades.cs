/*
 * Serializable record of one upgrade's level, cost, growth factors and price label.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Upgrades
{
    public int level;
    public int cost;
    public float costIncrease;
    public Text costText;
    public float upIncrease;
}
