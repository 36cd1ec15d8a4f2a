/*
 * Drives the game end to end through scene 0. Each test loads it from saved key=value pairs with
 * Play.Load or Play.LoadTrack, places prefabs with Play.Spawn, presses buttons by name, and runs
 * frames with Play.Run or Play.RunUntil. It then checks the scene's texts, animator states,
 * positions and the values written through PlayerPrefs. The scene, Input and the PlayerPrefs file
 * are static, so values set in one test are still there in the next unless loading replaces them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job, through scene 0 as example/ builds it and runs its frames.
public class JobTests
{
    [Fact]
    public void LevelBuildShowsSavedProgressAndSpawnsTheLevel()
    {
        // Level 24 with these saved values gives 20 platforms, the hut 7.5 past the farthest
        // platform along z, and the item counts checked below. buyHasNew=1 shows the buy marker,
        // while the upgrades marker stays hidden.
        GameManager game = Play.Load("Level=24 takenCoins=7 score=30 highScore=50 buyHasNew=1 curLife=12");
        Assert.Equal("24", game.curLevel.text);
        Assert.Equal("25", game.nextLevel.text);
        Assert.Equal("7", game.coinsText.text);
        Assert.Equal("30", game.scoreText.text);
        Assert.Equal("BEST 50", game.highScoreText.text);
        Assert.True(game.buyNewStuff.activeInHierarchy);
        Assert.False(game.upgradesNewStuff.activeInHierarchy);

        Assert.Equal(20, game.spawnedPlats.Count);
        Assert.Equal(game.spawnedPlats.Max(p => p.transform.position.z) + 7.5f, game.Hut.transform.position.z, 3);
        // Counts only active objects whose name is the prefab's name followed by (Clone).
        int Count(string name) => game.spawnedObs.Count(o => o.name == name + "(Clone)" && o.activeSelf);
        Assert.Equal(8, Count("TreeA") + Count("TreeB") + Count("Rock"));
        Assert.Equal(12, Count("Coin"));
        Assert.Equal(4, Count("Spikes") + Count("Spring") + Count("Flames"));
        Assert.Equal(3, game._control.spawnedEnemies.Count);
        Assert.Equal(3, Count("Life"));
        Assert.Equal(1, Count("Chest"));
        // Each spawned item must lie within the x and z half-sizes of some platform, so nothing
        // stands over a gap.
        foreach (GameObject item in game.spawnedObs)
        {
            Assert.Contains(game.spawnedPlats, p => Math.Abs(p.transform.position.x - item.transform.position.x) <= p.transform.localScale.x / 2
                && Math.Abs(p.transform.position.z - item.transform.position.z) <= p.transform.localScale.z / 2);
        }
    }

    [Fact]
    public void PlayHidesTheShopAndStartsTheRun()
    {
        GameManager game = Play.LoadTrack("Level=2");
        Assert.True(game.buy.gameObject.activeSelf);
        Play.Press("play");
        Assert.True(game.gameStarted);
        Assert.False(game.buy.gameObject.activeSelf);
        Assert.False(game.upgrades.gameObject.activeSelf);
        Assert.False(game.highScoreText.gameObject.activeSelf);
        // One second of running must carry the player to between 5.5 and 6.5 along z.
        Play.Run(1);
        Assert.InRange(game.Player.position.z, 5.5f, 6.5f);
        float filled = game.Player.position.z / game.Hut.transform.position.z;
        // After one frame, the bar must show the ratio measured before that frame, to four places.
        // For example, z 6 with the hut at 60 gives 0.1.
        Scene.Frame();
        Assert.Equal(filled, game.levelFill.fillAmount, 4);
    }

    [Fact]
    public void HeldPointerSteersAndTheEdgeJumpLandsOnTheNextPlatform()
    {
        GameManager game = Play.LoadTrack();
        // The next platform, 7 wide and deep at x 2 and z 11, covers x -1.5 to 5.5 and z 7.5 to
        // 14.5. A player past z 7.5 after landing is therefore over it.
        Play.Find("StartPlatform").localScale = new Vector3(7, 10, 7);
        GameObject next = game.spawnedPlats[0];
        next.SetActive(true);
        next.transform.position = new Vector3(2, -25, 11);
        next.transform.localScale = new Vector3(7, 10, 7);
        Play.Press("play");
        // The pointer is held right of the screen's middle (700 against a width of 1080, so 540 is
        // the middle), and the player must drift toward +x.
        Input.mousePosition = new Vector3(700, 960, 0);
        Input.mouseHeld = true;
        Play.Run(0.3f);
        Assert.True(game.Player.position.x > 0.5f);

        float highest = game.Player.position.y;
        // Records the peak height until the landing particles play, giving up after 3 seconds. A
        // peak above -13 shows the edge made the player jump.
        Play.RunUntil(() =>
        {
            highest = Math.Max(highest, game.Player.position.y);
            return game._control.landingParts.isPlaying;
        }, 3);
        Assert.True(highest > -13);
        Assert.True(game.Player.position.z > 7.5f);
        Play.Run(0.5f);
        Assert.True(game.gameStarted);
        // Half a second after landing, the run is still on and the player rests at y -14.5, to one
        // decimal.
        Assert.Equal(-14.5f, game.Player.position.y, 1);
    }

    [Fact]
    public void CoinsDriftToThePlayerAndCount()
    {
        GameManager game = Play.LoadTrack("takenCoins=4");
        GameObject coin = Play.Spawn(game.Coin, 1.5f, 4);
        Play.Press("play");
        // One coin taken raises the saved 4 to 5, counts 1 for the round and adds 10 to a score of
        // 0.
        Play.Run(1);
        Assert.False(coin.activeSelf);
        Assert.Equal(5, game.takenCoins);
        Assert.Equal(1, game.roundCoins);
        Assert.Equal("5", game.coinsText.text);
        Assert.Equal("10", game.scoreText.text);
    }

    [Fact]
    public void TrapsHurtKnockBackBurnAndBounceAndTheCameraShakes()
    {
        GameManager game = Play.LoadTrack();
        PlayerController player = game._control;
        Vector3 rest = Camera.main.transform.position;
        GameObject spikes = Play.Spawn(game.trap[0].Trap, -0.3f, 2);
        Play.Press("play");
        // Spikes take 6 of the 30 life (30 to 24) and push the player toward +x. The camera has
        // moved 0.05 s later and is back at rest 0.2 s after that.
        Play.RunUntil(() => player.curLife < 30, 1);
        Assert.Equal(24, player.curLife);
        Assert.Equal("Spikes", spikes.GetComponent<Animator>().state);
        Assert.True(player.GetComponent<Rigidbody>().velocity.x > 0);
        Play.Run(0.05f);
        Assert.NotEqual(rest, Camera.main.transform.position);
        Play.Run(0.2f);
        Assert.Equal(rest, Camera.main.transform.position);

        game = Play.LoadTrack();
        player = game._control;
        GameObject flames = Play.Spawn(game.trap[2].Trap, 0, 2);
        Play.Press("play");
        // Touching flames takes 5 (30 to 25). Firing them again takes 1 more, starts the burn, and
        // moves the player's x within 0.1 s.
        Play.RunUntil(() => player.curLife < 30, 1);
        Assert.Equal(25, player.curLife);
        flames.GetComponent<FlameManager>().PlayFlames();
        Assert.Equal(24, player.curLife);
        Assert.True(player.burnParts.isPlaying);
        float x = player.transform.position.x;
        Play.Run(0.1f);
        Assert.NotEqual(x, player.transform.position.x);

        game = Play.LoadTrack();
        player = game._control;
        Play.Spawn(game.trap[1].Trap, 0, 2);
        Play.Press("play");
        // The spring throws the player up: 0.3 s after vertical speed passes 1, the player is
        // above -13.5 and has lost no life.
        Play.RunUntil(() => player.GetComponent<Rigidbody>().velocity.y > 1, 1);
        Play.Run(0.3f);
        Assert.True(player.transform.position.y > -13.5f);
        Assert.Equal(30, player.curLife);
    }

    [Fact]
    public void PickupsFillGaugesHealLiftAndEnrage()
    {
        GameManager game = Play.LoadTrack("curLife=12");
        PlayerController player = game._control;
        Play.Spawn(game.equips[0].Equip, 0, 2);
        Play.Spawn(game.equips[1].Equip, 0, 4);
        Play.Spawn(game.equips[2].Equip, 0, 6);
        Play.Spawn(game.powerUps[0].PowerUp, 0, 8);
        Play.Spawn(game.powerUps[2].PowerUp, 0, 10);
        GameObject tree = Play.Spawn(game.obs[0].Obstacle, 0, 15);
        Play.Spawn(game.powerUps[1].PowerUp, 0, 24);
        Play.Press("play");
        Play.Run(1.5f);
        // Armor and shield pickups each give 20 and the axe gives 10. By now the power-ups have
        // also raised life from the saved 12 to 18.
        Assert.Equal(new[] { 20f, 20f, 10f }, new[] { player.curArmor, player.curShield, player.curAxe });
        Assert.True(player.Armor.activeSelf && player.Shield.activeSelf && player.Axe.activeSelf);
        Assert.Equal(18, player.curLife);

        // The player, grown to 1.5 times its size, breaks the tree at z 15.
        Play.Run(1.5f);
        Assert.Equal(1.5f, player.transform.localScale.x, 2);
        Assert.False(tree.activeSelf);
        Assert.True(player.treeBreak.isPlaying);
        Play.Run(3);
        // Three seconds later the player is held at y -5, the score is 55 and one coin has been
        // taken.
        Assert.Equal(-5, player.transform.position.y, 1);
        Assert.Equal("55", game.scoreText.text);
        Assert.Equal(1, game.takenCoins);

        // After 8.2 more seconds the effects have worn off: gravity is on again and the scale is
        // back to 1.
        Play.Run(8.2f);
        Assert.True(player.GetComponent<Rigidbody>().useGravity);
        Assert.Equal(1, player.transform.localScale.x, 2);
    }

    [Fact]
    public void EnemiesAttackThePlayerByType()
    {
        GameManager game = Play.LoadTrack();
        Play.Spawn(game.enemies[0].Enemy, 0, 4);
        Play.Press("play");
        Play.RunUntil(() => game._control.curLife < 30, 2);
        // Each enemy type hits its own way. Type 0 takes 7.5 and knocks the player toward -x, type
        // 1 takes 5 and throws the player up, and type 2, at z 12, takes 2, starts the burn and
        // leaves a projectile inactive.
        Assert.Equal(22.5f, game._control.curLife);
        Assert.True(game.Player.GetComponent<Rigidbody>().velocity.x < 0);

        game = Play.LoadTrack();
        Play.Spawn(game.enemies[1].Enemy, 0, 4);
        Play.Press("play");
        Play.RunUntil(() => game._control.curLife < 30, 2);
        Assert.Equal(25, game._control.curLife);
        Assert.True(game.Player.GetComponent<Rigidbody>().velocity.y > 0);

        game = Play.LoadTrack();
        Play.Spawn(game.enemies[2].Enemy, 0, 12);
        Play.Press("play");
        Play.RunUntil(() => game._control.curLife < 30, 3);
        Assert.Equal(28, game._control.curLife);
        Assert.True(game._control.burnParts.isPlaying);
        Assert.Contains(game.projectiles, p => !p.activeSelf);
    }

    [Fact]
    public void TheAxeKillsAnEnemyInRangeAndComesBack()
    {
        GameManager game = Play.LoadTrack("curAxe=10");
        PlayerController player = game._control;
        GameObject enemy = Play.Spawn(game.enemies[0].Enemy, 0, 9);
        Play.Press("play");
        // With 10 axe charge and an enemy at z 9, the axe is thrown and the held axe hidden. The
        // hit kills the enemy, drops a coin, uses 2.5 charge, scores 20 and empties the enemy
        // list. When the throw ends, the held axe shows again.
        Play.RunUntil(() => player.AxeThrow.activeSelf, 1);
        Assert.False(player.Axe.activeSelf);
        Play.RunUntil(() => player.curAxe < 10, 1);
        Assert.False(enemy.activeSelf);
        Assert.True(game.enemyDeath.isPlaying);
        Assert.Contains(game.spawnedObs, o => o.name == "Coin(Clone)" && o.activeSelf);
        Assert.Equal(7.5f, player.curAxe);
        Assert.Equal("20", game.scoreText.text);
        Assert.Empty(player.spawnedEnemies);
        Play.RunUntil(() => !player.AxeThrow.activeSelf, 2);
        Assert.True(player.Axe.activeSelf);
    }

    [Fact]
    public void TouchingAChestOpensItAndShowsWhatItGave()
    {
        GameManager game = Play.LoadTrack();
        GameObject chest = Play.Spawn(game.Chest, 0, 2);
        ChestManager contents = chest.GetComponent<ChestManager>();
        Play.Press("play");
        // Within 0.6 s the chest plays its opening state, shows at least one of its items or its
        // coin, and adds 10 to the score.
        Play.Run(0.6f);
        Assert.Equal("Chest", chest.GetComponent<Animator>().state);
        Assert.Contains(contents.items1.Concat(contents.items2).Append(contents.coinObj), item => item.activeSelf);
        Assert.Equal("10", game.scoreText.text);
    }

    [Fact]
    public void TheHutEndsTheLevelAndNextLoadsTheNext()
    {
        GameManager game = Play.LoadTrack("Level=3 score=5 takenCoins=2");
        // The hut at z 4 ends the level quickly. The score of 5 gains 15 and is saved as 20, level
        // 3 becomes 4, the 2 coins are kept and life is saved at 30. The panel appears only after
        // another half second.
        game.Hut.transform.position = new Vector3(0, -15, 4);
        Play.Press("play");
        Play.RunUntil(() => !game.gameStarted, 2);
        Assert.Equal("20", game.scoreText.text);
        Assert.Equal(4, PlayerPrefs.GetInt("Level"));
        Assert.Equal(20, PlayerPrefs.GetInt("score"));
        Assert.Equal(2, PlayerPrefs.GetInt("takenCoins"));
        Assert.Equal(30, PlayerPrefs.GetFloat("curLife"));
        Assert.True(game.levelParts.isPlaying);
        Assert.False(game.LevelUpPanel.activeSelf);
        Play.Run(0.5f);
        Assert.True(game.LevelUpPanel.activeSelf);
        Assert.Equal("LevelUp", game.levelAnim.state);

        // Pressing next builds a new GameManager that shows level 4 and the score of 20.
        Play.Press("next");
        Assert.NotSame(game, GameManager.Instance);
        Assert.Equal("4", GameManager.Instance.curLevel.text);
        Assert.Equal("20", GameManager.Instance.scoreText.text);
    }

    [Fact]
    public void FallingOffOrLosingAllLifeEndsTheRunAndReloads()
    {
        GameManager game = Play.LoadTrack("score=40 highScore=25");
        // With a 7 by 7 start platform, the player runs off its edge. The fall costs 6, so life is
        // saved as 24; the score of 40 beats the best of 25 and becomes it, and the score is reset
        // to 0. 0.6 s later the scene has been loaded again.
        Play.Find("StartPlatform").localScale = new Vector3(7, 10, 7);
        Play.Press("play");
        Play.RunUntil(() => !game.gameStarted, 5);
        Assert.Equal("You Fell!", game._control.gameOverText.text);
        Assert.Equal("Fall", game.ui.state);
        Assert.Equal(24, PlayerPrefs.GetFloat("curLife"));
        Assert.Equal(40, PlayerPrefs.GetInt("highScore"));
        Assert.Equal(0, PlayerPrefs.GetInt("score"));
        Play.Run(0.6f);
        Assert.NotSame(game, GameManager.Instance);
        Assert.Equal("0", GameManager.Instance.scoreText.text);
        Assert.Equal("BEST 40", GameManager.Instance.highScoreText.text);

        // With only 3 life, the spikes' 6 ends the run as Game Over, and life is saved back at 30.
        game = Play.LoadTrack("curLife=3");
        Play.Spawn(game.trap[0].Trap, 0, 2);
        Play.Press("play");
        Play.RunUntil(() => !game.gameStarted, 1);
        Assert.Equal("Game Over", game._control.gameOverText.text);
        Assert.Equal(30, PlayerPrefs.GetFloat("curLife"));
    }

    [Fact]
    public void TheShopOpensClearsItsMarkersAndSells()
    {
        // With 100 coins, refilling the axe costs 10 and fills it to its maximum. Once the buy
        // panel is closed, pressing its buttons reports "not shown".
        GameManager game = Play.Load("Level=11 takenCoins=100 buyHasNew=1 upgradesHasNew=1");
        PlayerController player = game._control;
        Play.Press("buy");
        Assert.Equal("Buy", game.buy.state);
        Assert.False(game.buyNewStuff.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("buyHasNew"));
        Play.Press("refill axe");
        Assert.Equal(90, game.takenCoins);
        Assert.Equal(player.maxAxe, player.curAxe);
        Assert.True(player.Axe.activeSelf);
        Play.Press("buy");
        Assert.Equal("BuyClose", game.buy.state);
        Assert.Contains("not shown", Play.Capture(() => Play.Press("refill armor")));

        // The axe upgrade costs 20 (90 to 70), raises the maximum to 12 and shows a next price of
        // 30. The shield upgrade button reports "not shown".
        Play.Press("upgrades");
        Assert.False(game.upgradesNewStuff.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("upgradesHasNew"));
        Play.Press("upgrade axe");
        Assert.Equal(70, game.takenCoins);
        Assert.Equal("30", Play.Shop().upgrades[0].costText.text);
        Assert.Equal(12, player.maxAxe);
        Assert.Contains("not shown", Play.Capture(() => Play.Press("upgrade shield")));
    }

    [Fact]
    public void PlayTimeAddsUpToAnAdAndTheRewardedAdDoublesTheRoundsCoins()
    {
        // The timer starts at 58. A run to the hut at z 6 adds less than a second and plays no ad.
        // The next run, to z 12, plays a video and saves the timer as 0.
        GameManager game = Play.LoadTrack("adTimer=58");
        game.Hut.transform.position = new Vector3(0, -15, 6);
        Play.Press("play");
        Assert.DoesNotContain("Ad played", Play.Capture(() => Play.RunUntil(() => !game.gameStarted, 2)));
        Assert.InRange(PlayerPrefs.GetFloat("adTimer"), 58.2f, 59);
        Play.Run(0.5f);
        Play.Press("next");

        game = Play.Track();
        game.Hut.transform.position = new Vector3(0, -15, 12);
        Play.Spawn(game.Coin, 0, 5);
        Play.Press("play");
        Assert.Contains("Ad played: video", Play.Capture(() => Play.RunUntil(() => !game.gameStarted, 3)));
        Assert.Equal(0, PlayerPrefs.GetFloat("adTimer"));
        Play.Run(0.5f);
        // The rewarded video doubles the round's one coin, giving 2 shown and saved.
        Assert.Contains("Ad played: rewardedVideo", Play.Capture(() => Play.Press("rewarded")));
        Assert.Equal("2", game.coinsText.text);
        Assert.Equal(2, PlayerPrefs.GetInt("takenCoins"));
    }

    [Fact]
    public void ProgressSurvivesQuittingAndStartingAgain()
    {
        Play.Load("Level=11 takenCoins=50");
        // Each run starts Program.Main afresh, so the second run's show sees only what the first
        // saved. That is 50 - 10 - 20 = 20 coins and an axe upgrade price of 30.
        RunTheGame("buy\nrefill axe\nupgrades\nupgrade axe\n");
        string shown = RunTheGame("show\n");
        Assert.Contains("Text CurLevel: \"11\"", shown);
        Assert.Contains("Text Coins: \"20\"", shown);
        Assert.Contains("Text UpgradesAxe: \"30\"", shown);
        Assert.Contains("Image AxeBar: fill 1.00, scale (0.83, 0.83, 0.00)", shown);
    }

    /// <summary>
    /// Gives Program.Main the commands as standard input, one per line, and returns the output that
    /// Play.Capture collects.
    /// </summary>
    static string RunTheGame(string commands)
    {
        Console.SetIn(new StringReader(commands));
        return Play.Capture(Program.Main);
    }
}
