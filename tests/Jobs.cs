/*
 * Drives the game through text commands and checks menu loading, volume, movement, dashing,
 * shooting, the key-and-spider wave, the gate, death and restart, pausing, saving and the
 * flickering light. The constructor resets the host, clears the static game manager, puts the
 * volume back to 1, points persistent data at a fresh temporary folder and begins play, so every
 * test starts at the menu with no save file. Do sends lines to Play.Command in order, and helpers
 * such as EnterGame, TakeKey and Kill chain these commands. Parallel runs are turned off for the
 * assembly because the tests share this static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays from "Main Menu" through the start's commands, as a user types them.
public class Jobs
{
    public Jobs()
    {
        // The resets come before Begin so a test never sees the manager, volume or host state left
        // by the one before it.
        Host.Reset();
        GameManager.Manager = null;
        SettingValues.AudioVolume = 1f;
        // A new temporary folder for each test means the load check cannot read a save written by
        // another test.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Play.Begin();
    }

    /// <summary>
    /// Returns only the status of the last line; with no lines it returns null.
    /// </summary>
    static string Do(params string[] lines)
    {
        string status = null;
        foreach (var line in lines) status = Play.Command(line);
        return status;
    }
    static GameManager Manager => GameManager.Manager;
    static Vector3 PlayerAt => Manager.PlayerController.transform.position;
    /// <summary>
    /// Returns the first live object with exactly that name, or null, which the gate checks use to
    /// see that it was removed.
    /// </summary>
    static GameObject Find(string name) => Host.Objects.FirstOrDefault(o => o.name == name);
    static GameObject[] Spiders => Host.Objects.Where(o => o.name == "Spider(Clone)").ToArray();
    static int Bullets => Host.Objects.Count(o => o.name == "Soul Bullet(Clone)");

    /// <summary>
    /// Starts loading, waits for it to finish, then presses a key to enter the Game scene.
    /// </summary>
    static void EnterGame() => Do("start", "wait 0.1", "continue");
    /// <summary>
    /// Walking forward for 1.2 s and stopping puts the player at the key, so interact takes it and
    /// starts the wave.
    /// </summary>
    static void TakeKey() => Do("move 0 1", "wait 1.2", "move 0 0", "interact");

    // Takes the key to the right of it, so the first spider comes well before the second.
    static void TakeKeyAndWaitForABite()
    {
        Do("move 1 0", "wait 0.4", "move 0 1", "wait 1.4", "move 0 0", "interact");
        // Waits in steps of 0.02 s until health drops below 100, giving up after 150 steps (3 s),
        // so callers start their timing at the first bite.
        for (int frame = 0; frame < 150 && Manager.Character.Health == 100; frame++) Do("wait 0.02");
    }

    static void Aim(GameObject spider)
    {
        // The yaw is atan2(x, z) in degrees, measured from +z toward +x, which matches look 90
        // sending the player along +x; for example, an offset of (1, 0, 1) gives 45.
        var to = spider.transform.position - PlayerAt;
        Do($"look {MathF.Atan2(to.x, to.z) * Mathf.Rad2Deg}", "wait 1");
    }

    // A hit makes a spider reel for 5 s, when further hits are ignored; three hits kill it.
    static void Kill(params GameObject[] spiders)
    {
        // Each round hits every spider once and then waits 4.2 s; with the 1 s aim waits, one
        // spider is hit again 5.2 s later, after its reel ends, and three rounds give each spider
        // its three hits.
        for (int shot = 0; shot < 3; shot++)
        {
            foreach (var spider in spiders)
            {
                Aim(spider);
                Do("fire");
            }
            Do("wait 4.2");
        }
    }

    static void KillBothSpiders()
    {
        // The second spider appears one second after the key is taken, so this wait lets Spiders
        // include it.
        Do("wait 1");
        Kill(Spiders);
    }

    [Fact]
    public void StartShowsLoadingThenContinueLoadsTheGame()
    {
        // Before start there is no game, so fire answers with a status that begins with "no ".
        Assert.StartsWith("no ", Play.Command("fire"));
        // Continue with no wait after start still leaves the scene at Main Menu.
        Do("start", "continue");
        Assert.Equal("Main Menu", Host.SceneName);
        Assert.Contains("loading 100 % | press any key", Do("wait 0.1"));
        Do("continue");
        Assert.Equal("Game", Host.SceneName);
        // Once loaded, the manager's Transform must be the player's own transform.
        Assert.Same(Manager.PlayerController.transform, Manager.Transform);
        Do("pause", "main");
        Host.LoadStep = .005f;
        Assert.Contains("press any key", Do("start", "wait 4"));
        Do("continue");
        Assert.Equal("Game", Host.SceneName);
    }

    [Fact]
    public void VolumeIsSavedAndTakenByTheLevel()
    {
        Do("volume 75");
        Assert.Equal(0.75f, SettingValues.AudioVolume, 4);
        Assert.Equal(0.75f, Find("Main Menu").GetComponent<AudioSource>().volume, 4);
        EnterGame();
        // One frame passes before the level's audio manager is checked.
        Do("wait 0.02");
        Assert.Equal(0.75f, Find("Audio Manager").GetComponent<AudioSource>().volume, 4);
    }

    [Fact]
    public void QuitOnTheMainMenuQuits()
    {
        Do("quit");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void PlayerWalksWhereTheCameraLooks()
    {
        EnterGame();
        Do("look 90", "move 0 1", "wait 1");
        // Facing 90 degrees and moving forward for 1 s gives about 3 m along +x and none along z.
        Assert.InRange(PlayerAt.x, 2.8f, 3.2f);
        Assert.InRange(PlayerAt.z, -0.01f, 0.01f);
        Assert.InRange(Manager.PlayerController.transform.eulerAngles.y, 88f, 92f);
        // Falling speed, as gravity would give it; walking keeps it.
        Manager.PlayerController.RB.velocity += new Vector3(0, -3, 0);
        Do("wait 0.1");
        Assert.True(PlayerAt.y < -0.2f);
    }

    [Fact]
    public void DashGoesFourMetresAndNotAgainWhileItRuns()
    {
        EnterGame();
        Do("move 0 1", "wait 0.5");
        float from = PlayerAt.z;
        // The second dash comes 0.2 s into the first and must be ignored; the distance measured
        // from the start, walking included, stays between 4 and 4.1 m.
        Do("dash", "wait 0.2", "dash", "wait 0.28");
        Assert.InRange(PlayerAt.z - from, 4f, 4.1f);
    }

    [Fact]
    public void ThreeShotsKillASpiderAndBulletsLastFiveSeconds()
    {
        EnterGame();
        TakeKey();
        var spider = Spiders[0];
        Aim(spider);
        // All three bullets still exist after 4.9 s and none after 5.1 s; only the first of the
        // three counts as a hit, because the spider is still reeling when the others land.
        Do("fire", "fire", "fire", "wait 4.9");
        Assert.Equal(3, Bullets);
        Do("wait 0.2");
        Assert.Equal(0, Bullets);
        Assert.Contains(spider, Host.Objects);
        // The second and third hits are 5.1 s apart; the spider survives 1.46 s after the last
        // one, is gone by 1.5 s, and the counter drops from 2 to 1.
        Do("fire", "wait 5.1", "fire", "wait 1.46");
        Assert.Contains(spider, Host.Objects);
        Do("wait 0.04");
        Assert.DoesNotContain(spider, Host.Objects);
        Assert.Equal(1, Manager.EnemyCounter);
    }

    [Fact]
    public void KeyPromptsThenGivesTheKeyAndSpawnsTheWave()
    {
        EnterGame();
        Do("interact");
        // Interacting away from the key gives nothing.
        Assert.False(Manager.PlayerController.HasKey);
        Do("move 0 1", "wait 1.2", "move 0 0");
        Assert.Equal(1f, Find("Interact Prompt").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0f, Find("Crosshair").GetComponent<CanvasGroup>().alpha);
        Do("interact");
        Assert.True(Manager.PlayerController.HasKey);
        // Only one spider exists at pickup; the second follows within a second.
        Assert.Single(Spiders);
        Do("wait 1");
        Assert.Equal(2, Spiders.Length);
        Assert.Equal(2, Manager.EnemyCounter);
    }

    [Fact]
    public void SpiderStopsInRangeAndBitesAgainOnlyAfterItsCooldown()
    {
        EnterGame();
        TakeKeyAndWaitForABite();
        // A single bite takes 10 health.
        Assert.Equal(90f, Manager.Character.Health);
        Do("wait 0.5");
        // Half a second later the spider holds about 1.5 m from the player.
        Assert.InRange((Spiders[0].transform.position - PlayerAt).magnitude, 1.49f, 1.51f);
        Assert.Equal(90f, Manager.Character.Health);
        // At 1.6 s after the first bite, no second bite has landed.
        Do("wait 1.1");
        Assert.Equal(90f, Manager.Character.Health);
        // The second spider's first bite, then the first spider's second, 2 s after its first.
        Do("wait 0.3");
        Assert.Equal(80f, Manager.Character.Health);
        Do("wait 0.2");
        Assert.Equal(70f, Manager.Character.Health);
    }

    [Fact]
    public void BiteShakesTheCameraForASecondAndFadesTheVignette()
    {
        EnterGame();
        TakeKeyAndWaitForABite();
        var noise = Find("Virtual Camera").GetComponent<CinemachineBasicMultiChannelPerlin>();
        // The bite drives the vignette override in this profile.
        Play.Profile.TryGet(out Vignette vignette);
        Assert.Equal(0.9f, Find("Health Bar").GetComponent<UnityEngine.UI.Image>().fillAmount, 4);
        Assert.Equal(2f, noise.m_AmplitudeGain);
        Assert.InRange(vignette.intensity.value, 0.95f, 1f);
        // Pausing does not stop these effects: halfway through the second, the vignette is about
        // half while the shake stays at 2.
        Do("pause", "wait 0.5");
        Assert.InRange(vignette.intensity.value, 0.4f, 0.6f);
        Assert.Equal(2f, noise.m_AmplitudeGain);
        Do("wait 0.5");
        Assert.Equal((0f, 0f), (noise.m_AmplitudeGain, noise.m_FrequencyGain));
        Assert.Equal(0f, vignette.intensity.value);
    }

    [Fact]
    public void DeathShowsGameOverWithTheCursorFreeAndMainGoesToTheMenu()
    {
        EnterGame();
        TakeKey();
        // Standing at the key, 12 s of bites from both spiders is enough to reach the GameOver
        // scene.
        Do("wait 12");
        Assert.Equal("GameOver", Host.SceneName);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Do("main");
        Assert.Equal("Main Menu", Host.SceneName);
    }

    [Fact]
    public void AfterADeathMidWaveRestartGivesAWaveThatStillOpensTheGate()
    {
        EnterGame();
        TakeKey();
        // Restart after dying mid-wave must bring back full health.
        Do("wait 12", "restart");
        Assert.Equal("Game", Host.SceneName);
        Assert.Equal(100f, Manager.Character.Health);
        TakeKey();
        KillBothSpiders();
        Assert.Equal(0, Manager.EnemyCounter);
        Assert.Null(Find("Gate"));
    }

    [Fact]
    public void GateOpensOnlyWithTheKeyAndEverySpiderDead()
    {
        EnterGame();
        Do("wait 0.1");
        Assert.NotNull(Find("Gate"));
        TakeKey();
        Do("wait 1");
        // Killing one spider leaves the counter at 1 and the gate in place; KillBothSpiders then
        // finds only the survivor to shoot.
        Kill(Spiders[0]);
        Assert.Equal(1, Manager.EnemyCounter);
        Assert.NotNull(Find("Gate"));
        KillBothSpiders();
        Assert.Null(Find("Gate"));
    }

    [Fact]
    public void WalkingIntoTheAscensionPointEndsTheGame()
    {
        EnterGame();
        // Walking straight ahead for 5 s without taking the key reaches the Ending scene.
        Do("move 0 1", "wait 5");
        Assert.Equal("Ending", Host.SceneName);
    }

    [Fact]
    public void PauseFreezesThePlayerAndPauseOrResumeGivesAllBack()
    {
        EnterGame();
        // The check runs twice, once leaving the pause with pause again and once with resume.
        foreach (var back in new[] { "pause", "resume" })
        {
            Do("pause", "fire", "move 0 1", "wait 0.5");
            Assert.True(Manager.IsPaused);
            Assert.Equal("UI", Manager.PlayerController.Action.currentActionMap);
            // Fire and move given while paused must produce no bullet and no movement.
            Assert.Equal((0, 0f), (Bullets, PlayerAt.z));
            Assert.Equal(1f, Find("Pause Menu").GetComponent<CanvasGroup>().alpha);
            Assert.True(Manager.PlayerController.RB.isKinematic);
            Assert.Equal((CursorLockMode.Confined, true), (Cursor.lockState, Cursor.visible));
            Do(back);
            Assert.False(Manager.IsPaused);
            Assert.Equal("Player", Manager.PlayerController.Action.currentActionMap);
            Assert.Equal(0f, Find("Pause Menu").GetComponent<CanvasGroup>().alpha);
            Assert.False(Manager.PlayerController.RB.isKinematic);
            Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        }
    }

    [Fact]
    public void SaveThenLoadPutsThePlayerBackAndLoadWithNoSaveChangesNothing()
    {
        EnterGame();
        Do("move 0 1", "wait 0.5", "move 0 0", "pause");
        var at = PlayerAt;
        // Standard error is captured so that loading with no save can be checked for writing no
        // error message.
        var (stderr, errors) = (Console.Error, new StringWriter());
        Console.SetError(errors);
        Do("load");
        Console.SetError(stderr);
        Assert.Equal("", errors.ToString());
        Assert.Equal((at, true), (PlayerAt, Manager.IsPaused));
        // Health of 100 minus 30 gives the 70 checked in the file.
        Manager.Character.DamageTaken(30f);
        Do("save");
        var saved = JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "save")));
        // The position is stored as an array whose third item is z.
        Assert.Equal(at.z, saved.RootElement.GetProperty("position")[2].GetSingle());
        Assert.Equal(70f, saved.RootElement.GetProperty("health").GetSingle());
        // Moving after the save and then loading must restore the saved position exactly.
        Do("resume", "move 0 1", "wait 1", "move 0 0", "pause", "load");
        Assert.Equal(at, PlayerAt);
    }

    [Fact]
    public void PauseMenuMainGoesToTheMenuAndExitQuits()
    {
        EnterGame();
        Do("pause", "main");
        Assert.Equal("Main Menu", Host.SceneName);
        EnterGame();
        Do("pause", "exit");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void LightFlickersWithinItsRangeEveryThreeTenthsOfASecond()
    {
        EnterGame();
        var light = Find("Light").GetComponent<Light>();
        var seen = new List<float>();
        // Sixty frames of 0.02 s cover 1.2 s.
        for (int frame = 0; frame < 60; frame++)
        {
            Do("wait 0.02");
            seen.Add(light.intensity);
        }
        Assert.All(seen, value => Assert.InRange(value, 0.2f, 0.6f));
        // The changes list holds the frames whose intensity differs from the frame before; gaps of
        // exactly 15 frames (0.3 s), for example at 5, 20 and 35, mean exactly three changes.
        var changes = Enumerable.Range(1, 59).Where(i => seen[i] != seen[i - 1]).ToList();
        Assert.Equal(new[] { 15, 15 }, changes.Zip(changes.Skip(1), (a, b) => b - a));
    }

    [Fact]
    public void PausedBesideASpiderHealthStaysAndBitesGoOnAfterResume()
    {
        EnterGame();
        TakeKeyAndWaitForABite();
        // Five paused seconds next to biting spiders must leave health at 90.
        Do("pause", "wait 5");
        Assert.Equal(90f, Manager.Character.Health);
        // Within 2.1 s of resuming, at least one more bite lands.
        Do("resume", "wait 2.1");
        Assert.True(Manager.Character.Health < 90f);
    }
}
