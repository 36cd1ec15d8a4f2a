/*
 * Sells two kinds of improvement for coins held on GameManager.Instance. Permanent upgrades raise
 * a PlayerController maximum or a GameManager chance, and refills top a current value back up to
 * its maximum. Each upgrades entry is tied to one stat by its index: 0 axe, 1 armor, 2 shield, 3
 * life, 4 wind chance, 5 rage chance. Its bought count is stored in PlayerPrefs under "level" plus
 * that index. Awake replays the saved count using the same arithmetic as the upgrade methods, so
 * cost, step sizes and stats are rebuilt, and Start reveals panels by game level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradesManager : MonoBehaviour
{
    /// <summary>
    /// Read by fixed index 0 to 5 in the upgrade methods, so it needs at least six entries in that
    /// order; any extra entry gets its level loaded in Awake and nothing more.
    /// </summary>
    public List<Upgrades> upgrades = new List<Upgrades>();
    /// <summary>
    /// The player whose maximum and current values the upgrade and buy methods change and save.
    /// </summary>
    public PlayerController _control;
    public ParticleSystem coinSpend;

    /// <summary>
    /// Parts of the shop that Start turns on once the game level passes each threshold.
    /// </summary>
    public GameObject upgradesPanel, buyPanel, upgradesArmor, upgradesAxe, upgradesShield, upgradesWind, upgradesRage, buyAxe, buyArmor, buyShield;

    /// <summary>
    /// Each saved level n repeats a purchase n times without charging coins. Take an entry with
    /// cost 10 and costIncrease 5 saved at level 2: the first pass gives cost 15 and costIncrease
    /// 4.5. The second pass adds CeilToInt(4.5) = 5, giving cost 20 and costIncrease 4.05.
    /// </summary>
    public void Awake()
    {
        for (int x = 0; x < upgrades.Count; x++)
        {
            // A missing key gives 0, so nothing is replayed and costText keeps its scene value,
            // since it is only written inside the replay loop.
            upgrades[x].level = PlayerPrefs.GetInt("level" + x, 0);

            for (int y = 0; y < upgrades[x].level; y++)
            {
                if (x == 0)
                {
                    // Cost grows by the rounded-up step before the step shrinks by 10%. Swapping
                    // these lines would change every replayed price and break the match with
                    // AxeUpgrade.
                    upgrades[0].cost += Mathf.CeilToInt(upgrades[0].costIncrease);
                    upgrades[0].costIncrease -= upgrades[0].costIncrease * 0.1f;
                    upgrades[0].costText.text = "" + upgrades[0].cost;

                    // Adds to whatever maxAxe holds at this moment. With upIncrease 1, successive
                    // levels add 1, then 0.9, then 0.81.
                    _control.maxAxe += upgrades[0].upIncrease;
                    upgrades[0].upIncrease -= upgrades[0].upIncrease * 0.1f;
                }
                else if (x == 1)
                {
                    upgrades[1].cost += Mathf.CeilToInt(upgrades[1].costIncrease);
                    upgrades[1].costIncrease -= upgrades[1].costIncrease * 0.1f;
                    upgrades[1].costText.text = "" + upgrades[1].cost;

                    _control.maxArmor += upgrades[1].upIncrease;
                    upgrades[1].upIncrease -= upgrades[1].upIncrease * 0.1f;
                }
                else if (x == 2)
                {
                    upgrades[2].cost += Mathf.CeilToInt(upgrades[2].costIncrease);
                    upgrades[2].costIncrease -= upgrades[2].costIncrease * 0.1f;
                    upgrades[2].costText.text = "" + upgrades[2].cost;

                    _control.maxShield += upgrades[2].upIncrease;
                    upgrades[2].upIncrease -= upgrades[2].upIncrease * 0.1f;
                }
                else if (x == 3)
                {
                    upgrades[3].cost += Mathf.CeilToInt(upgrades[3].costIncrease);
                    upgrades[3].costIncrease -= upgrades[3].costIncrease * 0.1f;
                    upgrades[3].costText.text = "" + upgrades[3].cost;

                    _control.maxLife += upgrades[3].upIncrease;
                    upgrades[3].upIncrease -= upgrades[3].upIncrease * 0.1f;
                }
                else if (x == 4)
                {
                    upgrades[4].cost += Mathf.CeilToInt(upgrades[4].costIncrease);
                    upgrades[4].costIncrease -= upgrades[4].costIncrease * 0.1f;
                    upgrades[4].costText.text = "" + upgrades[4].cost;

                    // Wind and rage bonuses go to the GameManager singleton, which must already
                    // exist when Awake runs with a saved level above zero for these entries.
                    GameManager.Instance.windChance += upgrades[4].upIncrease;
                    upgrades[4].upIncrease -= upgrades[4].upIncrease * 0.1f;
                }
                else if (x == 5)
                {
                    upgrades[5].cost += Mathf.CeilToInt(upgrades[5].costIncrease);
                    upgrades[5].costIncrease -= upgrades[5].costIncrease * 0.1f;
                    upgrades[5].costText.text = "" + upgrades[5].cost;

                    GameManager.Instance.rageChance += upgrades[5].upIncrease;
                    upgrades[5].upIncrease -= upgrades[5].upIncrease * 0.1f;
                }
            }
        }
    }
    private void Start()
    {
        // Thresholds are strict: the shop and buy panels appear from level 2, armor from 5, wind
        // from 7, axe from 11, rage from 17 and shield from 23. No field here gates life.
        if (GameManager.Instance.Level > 1)
        {
            upgradesPanel.SetActive(true);
            buyPanel.SetActive(true);
        }

        if (GameManager.Instance.Level > 4)
        {
            upgradesArmor.SetActive(true);
            buyArmor.SetActive(true);
        }

        if (GameManager.Instance.Level > 6)
        {
            // Wind and rage only get an upgrade object; there is no buy object or buy method for
            // them.
            upgradesWind.SetActive(true);
        }

        if (GameManager.Instance.Level > 10)
        {
            upgradesAxe.SetActive(true);
            buyAxe.SetActive(true);
        }

        if (GameManager.Instance.Level > 16)
        {
            upgradesRage.SetActive(true);
        }

        if (GameManager.Instance.Level > 22)
        {
            upgradesShield.SetActive(true);
            buyShield.SetActive(true);
        }

    }

    /// <summary>
    /// A purchase needs coins at least equal to the current cost; with fewer coins the call does
    /// nothing. The steps after the charge mirror one replay pass in Awake, so the saved level
    /// rebuilds the same state on the next load.
    /// </summary>
    public void AxeUpgrade()
    {
        if(GameManager.Instance.takenCoins >= upgrades[0].cost)
        {
            GameManager.Instance.takenCoins -= upgrades[0].cost;
            GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

            upgrades[0].cost += Mathf.CeilToInt(upgrades[0].costIncrease);
            upgrades[0].costIncrease -= upgrades[0].costIncrease * 0.1f;
            upgrades[0].costText.text = "" + upgrades[0].cost;

            _control.maxAxe += upgrades[0].upIncrease;
            upgrades[0].upIncrease -= upgrades[0].upIncrease * 0.1f;

            coinSpend.Play();
            // Only the level count persists; cost, step sizes and the stat bonus are rebuilt from
            // it in Awake.
            upgrades[0].level++;
            // The key "level" + 0 is the one Awake reads for index 0, so the index used in each
            // upgrade method must stay aligned with its list position.
            PlayerPrefs.SetInt("level" + 0, upgrades[0].level);
            GameManager.Instance.SaveCoins();
        }
    }

    /// <summary>
    /// Same flow as AxeUpgrade on index 1, raising maxArmor.
    /// </summary>
    public void ArmorUpgrade()
    {
        if (GameManager.Instance.takenCoins >= upgrades[1].cost)
        {
            GameManager.Instance.takenCoins -= upgrades[1].cost;
            GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

            upgrades[1].cost += Mathf.CeilToInt(upgrades[1].costIncrease);
            upgrades[1].costIncrease -= upgrades[1].costIncrease * 0.1f;
            upgrades[1].costText.text = "" + upgrades[1].cost;

            _control.maxArmor += upgrades[1].upIncrease;
            upgrades[1].upIncrease -= upgrades[1].upIncrease * 0.1f;

            coinSpend.Play();
            upgrades[1].level++;
            PlayerPrefs.SetInt("level" + 1, upgrades[1].level);
            GameManager.Instance.SaveCoins();
        }
    }

    /// <summary>
    /// Same flow on index 2, raising maxShield.
    /// </summary>
    public void ShieldUpgrade()
    {
        if (GameManager.Instance.takenCoins >= upgrades[2].cost)
        {
            GameManager.Instance.takenCoins -= upgrades[2].cost;
            GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

            upgrades[2].cost += Mathf.CeilToInt(upgrades[2].costIncrease);
            upgrades[2].costIncrease -= upgrades[2].costIncrease * 0.1f;
            upgrades[2].costText.text = "" + upgrades[2].cost;

            _control.maxShield += upgrades[2].upIncrease;
            upgrades[2].upIncrease -= upgrades[2].upIncrease * 0.1f;

            coinSpend.Play();
            upgrades[2].level++;
            PlayerPrefs.SetInt("level" + 2, upgrades[2].level);
            GameManager.Instance.SaveCoins();
        }

    }

    /// <summary>
    /// Same flow on index 3, raising maxLife.
    /// </summary>
    public void LifeUpgrade()
    {
        if (GameManager.Instance.takenCoins >= upgrades[3].cost)
        {
            GameManager.Instance.takenCoins -= upgrades[3].cost;
            GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

            upgrades[3].cost += Mathf.CeilToInt(upgrades[3].costIncrease);
            upgrades[3].costIncrease -= upgrades[3].costIncrease * 0.1f;
            upgrades[3].costText.text = "" + upgrades[3].cost;

            _control.maxLife += upgrades[3].upIncrease;
            upgrades[3].upIncrease -= upgrades[3].upIncrease * 0.1f;

            coinSpend.Play();
            upgrades[3].level++;
            PlayerPrefs.SetInt("level" + 3, upgrades[3].level);
            GameManager.Instance.SaveCoins();
        }
    }

    /// <summary>
    /// Same flow on index 4, adding to the wind chance on GameManager.
    /// </summary>
    public void WindUpgrade()
    {
        if (GameManager.Instance.takenCoins >= upgrades[4].cost)
        {
            GameManager.Instance.takenCoins -= upgrades[4].cost;
            GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

            upgrades[4].cost += Mathf.CeilToInt(upgrades[4].costIncrease);
            upgrades[4].costIncrease -= upgrades[4].costIncrease * 0.1f;
            upgrades[4].costText.text = "" + upgrades[4].cost;

            GameManager.Instance.windChance += upgrades[4].upIncrease;
            upgrades[4].upIncrease -= upgrades[4].upIncrease * 0.1f;

            coinSpend.Play();
            upgrades[4].level++;
            PlayerPrefs.SetInt("level" + 4, upgrades[4].level);
            GameManager.Instance.SaveCoins();
        }

    }

    /// <summary>
    /// Same flow on index 5, adding to the rage chance on GameManager.
    /// </summary>
    public void RageUpgrade()
    {
        if (GameManager.Instance.takenCoins >= upgrades[5].cost)
        {
            GameManager.Instance.takenCoins -= upgrades[5].cost;
            GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

            upgrades[5].cost += Mathf.CeilToInt(upgrades[5].costIncrease);
            upgrades[5].costIncrease -= upgrades[5].costIncrease * 0.1f;
            upgrades[5].costText.text = "" + upgrades[5].cost;

            GameManager.Instance.rageChance += upgrades[5].upIncrease;
            upgrades[5].upIncrease -= upgrades[5].upIncrease * 0.1f;

            coinSpend.Play();
            upgrades[5].level++;
            PlayerPrefs.SetInt("level" + 5, upgrades[5].level);
            GameManager.Instance.SaveCoins();
        }
    }

    /// <summary>
    /// Refills the axe for a flat 10 coins, whatever its upgrade level. This happens only when the
    /// current value is below the maximum, so a click on a full axe is ignored and costs nothing.
    /// </summary>
    public void BuyAxe()
    {
        if(_control.curAxe < _control.maxAxe)
        {
            if(GameManager.Instance.takenCoins >= 10)
            {
                GameManager.Instance.takenCoins -= 10;
                // Coins are saved before the label is refreshed here, while the upgrade methods
                // save last; both orders leave the same saved total.
                GameManager.Instance.SaveCoins();
                GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

                coinSpend.Play();
                _control.curAxe = _control.maxAxe;
                _control.Axe.SetActive(true);
                // Current equals maximum after the refill, so the ratio is 1 and the indicator is
                // drawn at full size.
                float x = _control.curAxe / _control.maxAxe;
                _control.curAxeImage.localScale = new Vector2(x, x);
                // Persists the refilled current value through PlayerController.
                _control.SaveStats();
            }
        }
    }

    /// <summary>
    /// Same refill for armor, also turning the Armor object back on.
    /// </summary>
    public void BuyArmor()
    {
        if (_control.curArmor < _control.maxArmor)
        {
            if (GameManager.Instance.takenCoins >= 10)
            {
                GameManager.Instance.takenCoins -= 10;
                GameManager.Instance.SaveCoins();
                GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

                coinSpend.Play();
                _control.curArmor = _control.maxArmor;
                _control.Armor.SetActive(true);
                float x = _control.curArmor / _control.maxArmor;
                _control.curArmorImage.localScale = new Vector2(x, x);
                _control.SaveStats();
            }
        }
    }

    /// <summary>
    /// Same refill for shield, also turning the Shield object back on.
    /// </summary>
    public void BuyShield()
    {
        if (_control.curShield < _control.maxShield)
        {
            if (GameManager.Instance.takenCoins >= 10)
            {
                GameManager.Instance.takenCoins -= 10;
                GameManager.Instance.SaveCoins();
                GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

                coinSpend.Play();
                _control.curShield = _control.maxShield;
                _control.Shield.SetActive(true);
                float x = _control.curShield / _control.maxShield;
                _control.curShieldImage.localScale = new Vector2(x, x);
                _control.SaveStats();
            }
        }
    }

    /// <summary>
    /// Same refill for life, with no object to turn on; only the life indicator is rescaled.
    /// </summary>
    public void BuyLife()
    {
        if (_control.curLife < _control.maxLife)
        {
            if (GameManager.Instance.takenCoins >= 10)
            {
                GameManager.Instance.takenCoins -= 10;
                GameManager.Instance.SaveCoins();
                GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;

                coinSpend.Play();
                _control.curLife = _control.maxLife;
                float x = _control.curLife / _control.maxLife;
                _control.curLifeImage.localScale = new Vector2(x, x);
                _control.SaveStats();
            }
        }
    }
}
