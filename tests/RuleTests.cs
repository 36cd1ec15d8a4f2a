/*
 * Checks the game's rules one scene load at a time. Each test starts from a prefs string given to
 * Play.Load, then calls player, shop or game methods directly, without running frames. It then
 * compares the resulting stats, texts, active objects or stored prefs against the expected values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on.
public class RuleTests
{
    [Fact]
    public void DamageGoesToTheShieldElseIsSplitWithArmour()
    {
        PlayerController player = Play.Load()._control;
        // The protection gained here starts at 20, since 6 damage leaves 14.
        player.GetShield();
        player.ApplyDamage(6);
        Assert.Equal(new[] { 30f, 14f }, new[] { player.curLife, player.curShield });
        // 20 damage against 14 shield empties it, yet life stays 30: damage beyond the shield does
        // not carry over.
        player.ApplyDamage(20);
        Assert.Equal(new[] { 30f, 0f }, new[] { player.curLife, player.curShield });
        Assert.False(player.Shield.activeSelf);

        player.GetArmor();
        // With armour, damage is halved: 6 takes 3 from life and 3 from armour (20 → 17).
        player.ApplyDamage(6);
        Assert.Equal(new[] { 27f, 17f }, new[] { player.curLife, player.curArmor });
        player.curArmor = 2;
        // Armour holding only 2 ends at 0, while life still loses just its half, 3 (27 → 24).
        player.ApplyDamage(6);
        Assert.Equal(new[] { 24f, 0f }, new[] { player.curLife, player.curArmor });
        Assert.False(player.Armor.activeSelf);

        // Unprotected, the full 6 hits life, and the bar scales to 18/30 = 0.6.
        player.ApplyDamage(6);
        Assert.Equal(18, player.curLife);
        Assert.Equal(new Vector3(0.6f, 0.6f, 0), player.curLifeImage.localScale);
    }

    [Fact]
    public void AFallCostsAFifthOfEachStatAndGameOverResetsThem()
    {
        PlayerController player = Play.Load("curArmor=20 curShield=2 curAxe=10")._control;
        // Life drops 30 → 24, armour 20 → 16 and axe 10 → 8. A shield of 2 ends at 0 instead of
        // going negative.
        player.FallDamage();
        Assert.Equal(new[] { 24f, 16f, 0f, 8f }, new[] { player.curLife, player.curArmor, player.curShield, player.curAxe });
        Assert.Equal("You Fell!", player.gameOverText.text);

        player.curLife = 6;
        // At 6 life, a fall costing 6 ends the game and resets all four stats to their starting
        // values.
        player.FallDamage();
        Assert.Equal("Game Over", player.gameOverText.text);
        Assert.Equal(new[] { 30f, 0f, 0f, 0f }, new[] { player.curLife, player.curArmor, player.curShield, player.curAxe });
    }

    [Fact]
    public void LifePickupsHealAFifthUpToTheMax()
    {
        PlayerController player = Play.Load("curLife=10")._control;
        // A pickup adds 6, a fifth of 30; from 28 it stops at the maximum of 30.
        player.GetLife();
        Assert.Equal(16, player.curLife);
        player.curLife = 28;
        player.GetLife();
        Assert.Equal(30, player.curLife);
    }

    [Fact]
    public void UpgradePricesRiseAndAreReplayedOnLoad()
    {
        GameManager game = Play.Load("Level=30 takenCoins=1000");
        UpgradesManager shop = Play.Shop();
        shop.AxeUpgrade();
        shop.AxeUpgrade();
        shop.AxeUpgrade();
        shop.WindUpgrade();
        // Three axe upgrades cost 20, 30 and 39, leaving the next at 48. The wind upgrade costs
        // 20, giving 1000 − 109 = 891 coins.
        Assert.Equal(48, shop.upgrades[0].cost);
        Assert.Equal(15.42f, game._control.maxAxe, 3);
        Assert.Equal(25, game.windChance);
        Assert.Equal(1000 - 20 - 30 - 39 - 20, game.takenCoins);

        // Reloading without rewriting the prefs shows that costs and effects are restored from the
        // saved purchases.
        Scene.Load();
        game = GameManager.Instance;
        shop = Play.Shop();
        Assert.Equal(48, shop.upgrades[0].cost);
        Assert.Equal("48", shop.upgrades[0].costText.text);
        Assert.Equal(15.42f, game._control.maxAxe, 3);
        Assert.Equal(25, game.windChance);
        Assert.Equal(891, game.takenCoins);

        game.takenCoins = 19;
        // With 19 coins against a cost of 20, the purchase is refused and neither coins nor price
        // change.
        shop.ArmorUpgrade();
        Assert.Equal(19, game.takenCoins);
        Assert.Equal(20, shop.upgrades[1].cost);
    }

    [Fact]
    public void RefillsAreRefusedWhenFullOrTooPoor()
    {
        GameManager game = Play.Load("takenCoins=15");
        UpgradesManager shop = Play.Shop();
        // Life starts full, so the refill is refused without spending; armour then costs 10,
        // leaving 5, too few for the shield.
        shop.BuyLife();
        Assert.Equal(15, game.takenCoins);
        shop.BuyArmor();
        Assert.Equal(5, game.takenCoins);
        Assert.Equal(20, PlayerPrefs.GetFloat("curArmor"));
        shop.BuyShield();
        Assert.Equal(5, game.takenCoins);
        Assert.Equal(0, game._control.curShield);
    }

    [Fact]
    public void EveryChestGivesSomethingAndShowsWhatItGives()
    {
        GameManager game = Play.Load();
        PlayerController player = game._control;
        ChestManager chest = Play.Spawn(game.Chest, 0, 30).GetComponent<ChestManager>();
        // Chest contents vary between openings, so 300 openings are tried. Stats are zeroed before
        // each, with life at 1, so any gain is visible and can be matched to the item shown.
        for (int i = 0; i < 300; i++)
        {
            chest.ResetAll();
            player.curArmor = player.curShield = player.curAxe = 0;
            player.curLife = 1;
            player.curPowerUpImage.sprite = null;
            int coins = game.takenCoins;
            game.OpenChest(chest.transform.position, chest);
            Assert.Contains(chest.items1.Concat(chest.items2).Append(chest.coinObj), item => item.activeSelf);
            Assert.Equal(chest.items1[0].activeSelf, player.curArmor > 0);
            Assert.Equal(chest.items1[1].activeSelf, player.curShield > 0);
            Assert.Equal(chest.items1[2].activeSelf, player.curAxe > 0);
            Assert.Equal(chest.items2[0].activeSelf, player.curLife > 1);
            Assert.Equal(chest.items2[1].activeSelf, player.curPowerUpImage.sprite == player.windIm);
            Assert.Equal(chest.items2[2].activeSelf, player.curPowerUpImage.sprite == player.rageIm);
            Assert.Equal(chest.coinObj.activeSelf, game.takenCoins == coins + 1);
        }
    }

    [Theory]
    [InlineData("Spikes", 2)]
    [InlineData("Armor", 4)]
    [InlineData("Wind", 6)]
    [InlineData("Enemy1", 8)]
    [InlineData("Axe", 10)]
    [InlineData("Rage", 16)]
    [InlineData("Shield", 22)]
    [InlineData("Chest", 24)]
    public void EachHazardAndPickupFirstAppearsAtItsLevel(string name, int level)
    {
        // Instantiated objects carry the "(Clone)" suffix. The object must be absent one level
        // below its threshold and present at it.
        Assert.DoesNotContain(Play.Load("Level=" + (level - 1)).spawnedObs, o => o.name == name + "(Clone)");
        Assert.Contains(Play.Load("Level=" + level).spawnedObs, o => o.name == name + "(Clone)");
    }

    [Theory]
    [InlineData(2, "refill life,upgrade life")]
    [InlineData(5, "refill armor,refill life,upgrade armor,upgrade life")]
    [InlineData(7, "refill armor,refill life,upgrade armor,upgrade life,upgrade wind")]
    [InlineData(11, "refill armor,refill axe,refill life,upgrade armor,upgrade axe,upgrade life,upgrade wind")]
    [InlineData(17, "refill armor,refill axe,refill life,upgrade armor,upgrade axe,upgrade life,upgrade rage,upgrade wind")]
    [InlineData(23, "refill armor,refill axe,refill life,refill shield,upgrade armor,upgrade axe,upgrade life,upgrade rage,upgrade shield,upgrade wind")]
    public void ShopSectionsOpenAfterTheirLevels(int level, string open)
    {
        Play.Load("Level=" + level);
        // Only refill and upgrade buttons that are active in the hierarchy count. An ordinal sort
        // makes the joined list comparable.
        string shown = string.Join(",", Scene.buttons.Where(b => (b.Key.StartsWith("refill") || b.Key.StartsWith("upgrade ")) && b.Value.gameObject.activeInHierarchy)
            .Select(b => b.Key).OrderBy(k => k, System.StringComparer.Ordinal));
        Assert.Equal(open, shown);
        // One level lower the list must differ, so each row marks the level where a new section
        // opens.
        Play.Load("Level=" + (level - 1));
        Assert.NotEqual(open, string.Join(",", Scene.buttons.Where(b => (b.Key.StartsWith("refill") || b.Key.StartsWith("upgrade ")) && b.Value.gameObject.activeInHierarchy)
            .Select(b => b.Key).OrderBy(k => k, System.StringComparer.Ordinal)));
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    [InlineData(23, true)]
    [InlineData(25, false)]
    public void TheLevelMarkerShowsOnOddLevelsUpTo23(int level, bool shown)
    {
        Assert.Equal(shown, Play.Load("Level=" + level).levelNewStuff.activeSelf);
    }

    [Theory]
    [InlineData(1, 1, 1)]
    [InlineData(4, 1, 1)]
    [InlineData(6, 1, 0)]
    [InlineData(7, 0, 0)]
    [InlineData(16, 1, 0)]
    [InlineData(22, 1, 1)]
    public void ReachingAnUnlockLevelMarksTheShop(int from, int upgradesNew, int buyNew)
    {
        // LevelUp moves from the given level to the next. For example, 4 → 5 flags both shop tabs,
        // 6 → 7 only upgrades, and 7 → 8 neither.
        Play.Load("Level=" + from).LevelUp();
        Assert.Equal(upgradesNew, PlayerPrefs.GetInt("upgradesHasNew"));
        Assert.Equal(buyNew, PlayerPrefs.GetInt("buyHasNew"));
    }

    [Fact]
    public void TheBestScoreIsKeptAndGameOverResetsTheScore()
    {
        // Game over keeps the higher stored best (50 over 40) and zeroes the score; a level-up
        // with 60 raises the best to 60.
        Play.Load("score=40 highScore=50").GameOver();
        Assert.Equal(50, PlayerPrefs.GetInt("highScore"));
        Assert.Equal(0, PlayerPrefs.GetInt("score"));
        Play.Load("score=60 highScore=50").LevelUp();
        Assert.Equal(60, PlayerPrefs.GetInt("highScore"));
        Assert.Equal(60, PlayerPrefs.GetInt("score"));
    }
}
