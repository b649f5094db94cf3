/*
 * Drives the game through text commands (click, touch, wait, toggle) and checks the text view each
 * step returns, together with scene objects, component fields and saved prefs. The constructor
 * clears prefs, sets the sign-in and ad results the launch will see, then launches. Tests that
 * relaunch mid-way do so to read back saved prefs or to pick up changed sign-in or ad results.
 * Helpers drop blockers and power stars straight into the scene, so hits, deaths and power-ups
 * happen on cue instead of waiting for random waves.
 */
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test launches the game as the start does, from empty prefs, and plays it through the start's commands.
public class GameTests
{
    /// <summary>
    /// Exact menu text when sign-in succeeds; a failed sign-in drops the leaderboard button from
    /// this list.
    /// </summary>
    private const string Menu = "panels: gameplay\nbuttons: play, settings, howtoplay, leaderboard\n";
    private Game game;

    public GameTests()
    {
        // Prefs are wiped before launch so every test starts with no best score and default
        // settings; launch then writes the sounds key as 1.
        PlayerPrefs.DeleteAll();
        // Both results are set before Launch because the launch reads the sign-in, and a relaunch
        // after changing them takes the new values.
        PlayGamesPlatform.signInStatus = SignInStatus.Success;
        Advertisement.result = ShowResult.Finished;
        game = Game.Launch();
    }

    /// <summary>
    /// Reads through the current game, so after a relaunch it points at the new controller.
    /// </summary>
    private GameController Controller => game.controller;
    /// <summary>
    /// Looked up by tag on every use, so after a continue it finds the replacement ship, not the
    /// destroyed one.
    /// </summary>
    private GameObject Ship => GameObject.FindWithTag("Player");
    private BlockerScript[] Blockers => GameObject.FindGameObjectsWithTag("Blocker").Select(b => b.GetComponent<BlockerScript>()).ToArray();

    private string Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            // A non-null reply means the game rejected the command, which fails the test at once.
            Assert.Null(game.Command(command));
        }
        // The trailing newline lets expected text end every line with "\n", including the last one
        // in the view.
        return game.View() + "\n";
    }

    // Health 0 makes a non-destroyable blocker.
    private BlockerScript Blocker(float x, float y, int health)
    {
        // The type is set before Health, so the caller's health is what remains on the blocker.
        var blocker = Object.Instantiate(Controller.prefabs.blocker, new Vector2(x, y), Quaternion.identity).GetComponent<BlockerScript>();
        blocker.SetBlockerType(health > 0 ? Utils.BlockerType.Destroyable : Utils.BlockerType.NonDestroyable);
        blocker.Health = health;
        return blocker;
    }

    /// <summary>
    /// Spawned at the ship's position, so the ship picks it up on the next step.
    /// </summary>
    private void Star(Utils.PowerUpType type) =>
        Object.Instantiate(Controller.prefabs.powerStar, Ship.transform.position, Quaternion.identity).GetComponent<PowerStarScript>().SetPowerUpType(type);

    private string Die()
    {
        // The ship sits at y -8, so a non-destroyable blocker at y -7 in its column reaches it
        // within one 0.1 s step.
        Blocker(0, -7, 0);
        return Play("wait 0.1");
    }

    // Plays a game that scores `score` and ends it.
    private string ScoreAndDie(int score)
    {
        Play("click play");
        // Each shot takes 1 health and scores 1, so a blocker at (0, 3) in the ship's line of fire
        // with health 3 yields exactly 3 points within a second.
        Blocker(0, 3, score);
        Play("wait 1");
        Die();
        // Declining the continue ends the game at once, and the returned view shows the game-over
        // text.
        return Play("click nothanks");
    }

    [Fact]
    public void LaunchShowsTheMenuAndSignsIn()
    {
        // 0.6 s lets startup finish, including sign-in and music, before the menu is read.
        string screen = Play("wait 0.6");
        Assert.StartsWith("state: ReadyToPlay\n" + Menu + "playText: Tap to play\nbackground: (0.10, 0.10, 0.15, 1.00)\n", screen);
        Assert.Contains("music: playing", screen);
        Assert.Equal(1, PlayerPrefs.GetInt(Utils.StaticStrings.Key_Sounds));
        Assert.True(Controller.playerDummyImage.enabled);
        Assert.Equal(Color.white, Controller.playerDummyImage.color);
        // The best score is stored as a string; relaunching shows it on the menu.
        PlayerPrefs.SetString(Utils.StaticStrings.Key_BestScore, "7");
        game = Game.Launch();
        Assert.Contains("best: BEST : 7\n", Play());
    }

    [Fact]
    public void PlayStartsWavesOfBlockers()
    {
        Assert.StartsWith("state: Playing\npanels: gameplay\nbuttons: pause\nscore: 0\n", Play("click play"));
        // After 3.1 s the first wave is in: six blockers, exactly one of them non-destroyable.
        Play("wait 3.1");
        Assert.Equal(6, Blockers.Length);
        Assert.Single(Blockers, b => !b.isDestroyable);
        Assert.All(Blockers.Where(b => b.isDestroyable), b => Assert.InRange(b.Health, 1, 9));
        Play("wait 3");
        // Three seconds later two single blockers have spawned above y 5, both destroyable and
        // within x ±5.
        BlockerScript[] singles = Blockers.Where(b => b.transform.position.y > 5).ToArray();
        Assert.Equal(2, singles.Length);
        Assert.All(singles, b => Assert.True(b.isDestroyable && Mathf.Abs(b.transform.position.x) < 5));
    }

    [Fact]
    public void TouchSteersTheShipWhileItFires()
    {
        Play("click play");
        // Touch x values run from 0 to 1080; 300 lies left of the middle, so the ship drifts left
        // for a second and fires 3 or 4 shots while its y stays at -8.
        string screen = Play("touch 300", "wait 1");
        Assert.InRange(Ship.transform.position.x, -2.7f, -2.3f);
        Assert.Equal(-8f, Ship.transform.position.y);
        Assert.Matches("sounds: shot x[34]\n", screen);
    }

    [Fact]
    public void TheShipHoldsInsideTheDeadZoneAndStopsAtItsLimits()
    {
        // 554 is near enough to the middle to fall inside the dead zone, so the ship stays at x 0.
        Play("click play", "touch 554", "wait 0.5");
        Assert.Equal(0f, Ship.transform.position.x);
        Play("touch 1080", "wait 1");
        float x = Ship.transform.position.x;
        // 1080 drives the ship right until it stops near x 4.4, and it holds there for the next
        // half second.
        Assert.InRange(x, 4f, 4.4f + 0.001f);
        Play("wait 0.5");
        Assert.Equal(x, Ship.transform.position.x);
    }

    [Fact]
    public void ShotsWearDownDestroyableBlockersAndWhatLeavesIsRemoved()
    {
        Play("click play");
        BlockerScript target = Blocker(0, 3, 3);
        // The wall at y 9 takes shots but is never destroyed, and it yields no points: the score
        // is still 3 a second later.
        BlockerScript wall = Blocker(0, 9, 0);
        // This blocker starts below the ship and is removed as it leaves the screen without adding
        // to the score.
        BlockerScript leaving = Blocker(-4.95f, -9.5f, 1);
        string screen = Play("wait 1");
        Assert.Contains("score: 3\n", screen);
        Assert.Contains("hit x3", screen);
        Assert.True(target == null && leaving == null && wall != null);
        Assert.Contains(Scene.objects, o => o.name == "Explosion");
        Assert.Contains("score: 3\n", Play("wait 1"));
    }

    [Fact]
    public void EachWaveSpeedsTheGameUp()
    {
        // With one row, a slow fall speed and a power step after every row, the first wave ends
        // and "Hold tight" starts by 15.1 s.
        Controller.blockerInitialRowCount = 1;
        Controller.blockerInitialSpeed = -0.5f;
        Controller.rowCountForShotPowerIncrease = 1;
        Assert.Contains("instructions: Hold tight ! / we are speeding up\n", Play("click play", "wait 15.1"));
        // While "Hold tight" runs, shooting stops and the camera shakes away from the origin.
        Assert.False(Controller.ShouldKeepShooting());
        Assert.NotEqual(new Vector3(), Controller.gameCamera.transform.position);
        // Three seconds later shooting resumes, the camera is back at the origin and the
        // background has changed colour.
        Play("wait 3.1");
        Assert.True(Controller.ShouldKeepShooting());
        Assert.Equal(new Vector3(), Controller.gameCamera.transform.position);
        Assert.NotEqual(Utils.BGColors.GetBaseColor(), Controller.gameCamera.backgroundColor);
        PlayerController player = Ship.GetComponent<PlayerController>();
        // After one step fire rate is 0.235, shot damage is 2, and the shot sprite takes the
        // colour for damage 2.
        Assert.Equal(0.235f, player.fireRate, 0.0001f);
        Assert.Equal(2, player.GetCurrentShotDamage());
        Assert.Equal(Utils.BGColors.GetShotColor(2), player.shot.GetComponent<SpriteRenderer>().color);
        // The new row falls at -1.5 where the first fell at -0.5, and its destroyable blockers
        // have health 2 to 10 instead of 1 to 9.
        BlockerScript[] row = Blockers.Where(b => b.GetComponent<Rigidbody2D>().velocity.y == -1.5f).ToArray();
        Assert.NotEmpty(row);
        Assert.All(row.Where(b => b.isDestroyable), b => Assert.InRange(b.Health, 2, 10));
    }

    [Fact]
    public void AShieldSavesTheShipOnceAndKillAllClearsTheScreen()
    {
        Play("click play");
        Star(Utils.PowerUpType.Shield);
        Play("wait 0.1");
        Assert.Equal(Color.green, Ship.GetComponent<SpriteRenderer>().color);
        // The shield absorbs this blocker, which is destroyed, and the ship goes from green back
        // to white while play goes on.
        BlockerScript blocker = Blocker(0, -7, 0);
        Play("wait 0.1");
        Assert.True(blocker == null);
        Assert.Equal(Color.white, Ship.GetComponent<SpriteRenderer>().color);
        Assert.Equal(Utils.GameState.Playing, Controller.currentState);
        // KillAll clears both blockers but scores only the destroyable one's health of 4, and the
        // view logs a vibration.
        Blocker(-4.95f, 5, 4);
        Blocker(4.8f, 5, 0);
        Star(Utils.PowerUpType.KillAll);
        string screen = Play("wait 0.1");
        Assert.Contains("score: 4\n", screen);
        Assert.Contains("log: Vibrate\n", screen);
        Assert.Empty(Blockers);
    }

    [Fact]
    public void DeathOffersAContinueThatBringsANewShip()
    {
        Play("click play");
        Die();
        // After a death the continue panel appears with a countdown already running.
        Assert.StartsWith("state: ContinuePending\npanels: continue\nbuttons: continue, nothanks\ncountdown: 0.8", Play("wait 0.9"));
        Assert.StartsWith("state: Playing\npanels: gameplay\nbuttons: pause\n", Play("click continue"));
        // Continuing with a finished ad resumes play and places a new ship at (0, -8).
        Assert.Contains("ship: (0.00, -8.00)", Play("wait 0.1"));
        // A death during "Hold tight" still brings back a ship that fires.
        game = Game.Launch();
        Controller.blockerInitialRowCount = 1;
        Controller.blockerInitialSpeed = -0.5f;
        Play("click play", "wait 15.1");
        // Cleared so the blocker from Die kills the ship rather than being absorbed.
        Ship.GetComponent<PlayerController>().isShieldActive = false;
        Die();
        string screen = Play("click continue", "wait 1");
        Assert.DoesNotContain("instructions:", screen);
        Assert.Contains("shot x", screen);
    }

    [Fact]
    public void TwoBlockersAtOnceStillOfferTheContinueAndASecondDeathEndsTheGame()
    {
        Play("click play");
        // Two blockers striking together cost only one death, so the continue is still offered.
        Blocker(-0.5f, -7, 0);
        Blocker(0.5f, -7, 0);
        Assert.Contains("panels: continue\n", Play("wait 0.1"));
        Play("click continue", "wait 0.1");
        // The continue can be used once; the next death goes straight to game over.
        Assert.Contains("instructions: Game over / Your final score is 0\n", Die());
    }

    [Fact]
    public void AContinuedShipKeepsItsFireRateAndDamageAndASkippedAdEndsTheGame()
    {
        Play("click play");
        PlayerController player = Ship.GetComponent<PlayerController>();
        // These values are set on the first ship and then read back from the replacement ship
        // after the continue.
        player.fireRate = 0.2f;
        player.IncreaseShotDamageCount();
        Die();
        Play("click continue", "wait 0.1");
        player = Ship.GetComponent<PlayerController>();
        Assert.Equal(0.2f, player.fireRate);
        Assert.Equal(2, player.GetCurrentShotDamage());
        game = Game.Launch();
        // A skipped ad makes the continue button end the game instead of resuming it.
        Advertisement.result = ShowResult.Skipped;
        Play("click play");
        Die();
        Assert.StartsWith("state: GameOver\n", Play("click continue"));
    }

    [Fact]
    public void GameOverSavesAndReportsTheBestScore()
    {
        Play("click play");
        // With no saved best, a score of 2 is a high score.
        Blocker(0, 3, 2);
        Play("wait 1");
        Die();
        // Game-over text appears within 5.1 s; the score is reported and saved as the string "2",
        // and the menu is not back yet.
        string screen = Play("wait 5.1");
        Assert.Contains("instructions: Game over / Your final score is 2 / You made a high score.\n", screen);
        Assert.Contains("log: Reported score successfully\n", screen);
        Assert.Equal("2", PlayerPrefs.GetString(Utils.StaticStrings.Key_BestScore));
        Assert.DoesNotContain("buttons: play", screen);
        // Three seconds later the menu returns with the new best and "Tap to replay", and play
        // starts again.
        screen = Play("wait 3");
        Assert.StartsWith("state: ReadyToPlay\n" + Menu + "best: BEST : 2\n", screen);
        Assert.Contains("playText: Tap to replay\nbackground: (0.10, 0.10, 0.15, 1.00)\n", screen);
        Assert.StartsWith("state: Playing\n", Play("click play"));
    }

    [Fact]
    public void AScoreBelowTheBestIsNotSavedNorReported()
    {
        // The stored best of 5 beats 2, so nothing is saved or reported.
        PlayerPrefs.SetString(Utils.StaticStrings.Key_BestScore, "5");
        game = Game.Launch();
        string screen = ScoreAndDie(2);
        Assert.Contains("instructions: Game over / Your final score is 2\n", screen);
        Assert.DoesNotContain("log:", screen);
        Assert.Equal("5", PlayerPrefs.GetString(Utils.StaticStrings.Key_BestScore));
    }

    [Fact]
    public void PlayDoesNothingWhileAGameRunsOrEnds()
    {
        Play("click play");
        GameObject ship = Ship;
        // Invoked directly because the play button is not among the buttons shown while playing,
        // so a click command cannot reach it.
        Controller.playButton.onClick.Invoke();
        Play("wait 0.1");
        // Same ship object, and only one ship in the scene: the press did not restart the game.
        Assert.True(ship == Ship);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        Die();
        Play("click nothanks");
        // After the game is over, pressing play leaves the state at GameOver.
        Controller.playButton.onClick.Invoke();
        Assert.Equal(Utils.GameState.GameOver, Controller.currentState);
    }

    [Fact]
    public void PauseStopsTimeAndMusicUntilPlay()
    {
        Play("click play", "wait 3.2");
        // Pausing shows only the play button, with "Tap to resume".
        Assert.Matches("buttons: play\nscore: \\d+\nplayText: Tap to resume\n", Play("click pause"));
        string paused = Play("wait 1");
        Assert.Contains("music: stopped", paused);
        // Identical views a second apart show that nothing moves while paused.
        Assert.Equal(paused, Play("wait 1"));
        float y = Blockers[0].transform.position.y;
        Assert.Contains("music: playing", Play("click play", "wait 0.1"));
        // After resuming, blockers fall again.
        Assert.True(Blockers[0].transform.position.y < y);
    }

    [Fact]
    public void SettingsSwitchSoundAndMusic()
    {
        Assert.Contains("panels: settings\nbuttons: back\nsound: on, music: on\n", Play("click settings"));
        Assert.Contains("music: stopped", Play("toggle music"));
        Assert.Contains("music: playing", Play("toggle music"));
        // Sound is turned off, and the relaunch shows the setting was saved.
        Play("toggle sound");
        game = Game.Launch();
        Assert.Contains("sound: off, music: on\n", Play("click settings"));
        Assert.StartsWith("state: ReadyToPlay\n" + Menu, Play("click back"));
        Play("click play");
        Blocker(0, 3, 2);
        Star(Utils.PowerUpType.Shield);
        // With sound off, hits and the shield pickup play no sounds.
        Assert.Contains("sounds: \n", Play("wait 1"));
    }

    [Fact]
    public void HowToPlayOpensAndGoesBack()
    {
        Assert.Contains("panels: howtoplay\nbuttons: back\n", Play("click howtoplay"));
        Assert.Contains(Menu, Play("click back"));
    }

    [Fact]
    public void TheLeaderboardShowsTheBestScore()
    {
        ScoreAndDie(3);
        // Three seconds after game over the menu is back, and the leaderboard logs the reported
        // best of 3.
        Assert.Contains("log: Leaderboard YOUR_LEADERBOARD_ID: best 3\n", Play("wait 3", "click leaderboard"));
    }

    [Fact]
    public void AFailedSignInHidesTheLeaderboardAndReportsNothing()
    {
        PlayGamesPlatform.signInStatus = SignInStatus.Failed;
        game = Game.Launch();
        // With sign-in failed the menu omits the leaderboard button.
        Assert.Contains("buttons: play, settings, howtoplay\n", Play());
        string screen = ScoreAndDie(1);
        // The first score still beats the empty best, yet no report is logged.
        Assert.Contains("You made a high score.", screen);
        Assert.DoesNotContain("log:", screen);
    }
}
