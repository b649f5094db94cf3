// The host's part, as the engine plays it: sets up what the game's scene holds, runs the frames,
// takes typed commands and prints what the screen shows. Art and sounds are blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the game as a text session: Build assembles the scene, Command turns a typed line into a
/// click, toggle, touch or stretch of time, and View reports the screen. Scene, Input,
/// AudioSource.played and Debug.lines are static, so Launch resets them and a second Launch wipes
/// the first game's scene.
/// </summary>
public class Game
{
    public GameController controller;
    /// <summary>
    /// Every button made by Ui, so that click can find one by its object's name.
    /// </summary>
    public readonly List<Button> buttons = new List<Button>();
    public Toggle soundToggle;
    public Toggle musicToggle;

    // Launches the game: a new scene, then its first frame.
    public static Game Launch()
    {
        Scene.Reset();
        var game = new Game();
        game.Build();
        // This first frame runs each script's Start, which is where listeners such as
        // SettingsScript's are wired; before it, a click would reach no handler.
        Scene.Frame();
        return game;
    }

    /// <summary>
    /// Gives a prefab what a moving piece needs: a tag for lookups, a box of width by height before
    /// scale, a Rigidbody2D so its overlaps raise trigger messages, and a SpriteRenderer whose
    /// colour the death effect and View read.
    /// </summary>
    private static GameObject Body(GameObject prefab, string tag, float width, float height)
    {
        prefab.tag = tag;
        prefab.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<SpriteRenderer>();
        return prefab;
    }

    /// <summary>
    /// AudioSource.Play records the clip's name, which View counts under sounds.
    /// </summary>
    private static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Each UI element gets its own child object, so whether it is shown follows the panels above
    /// it.
    /// </summary>
    private T Ui<T>(string name, GameObject parent) where T : Component, new()
    {
        T component = new GameObject(name, parent).AddComponent<T>();
        if (component is Button button)
        {
            buttons.Add(button);
        }
        return component;
    }

    private void Build()
    {
        // The MainCamera tag lets Camera.main find this camera; an orthographic size of 10 makes
        // the view 20 units high and 20 * 1080 / 1920 = 11.25 wide.
        var cameraObject = new GameObject("Camera") { tag = "MainCamera" };
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 10;
        cameraObject.AddComponent<CameraScript>();

        // The boundary has no Rigidbody2D, but each piece made by Body has one, so the pair still
        // counts and a piece leaving raises OnTriggerExit2D.
        var boundary = new GameObject("Boundary");
        boundary.AddComponent<BoxCollider2D>();
        boundary.AddComponent<DestroyByBoundary>();

        // Prefabs stay out of the scene, so their scripts never start; only copies made by
        // Instantiate take part.
        GameObject explosion = GameObject.Prefab("Explosion");
        explosion.AddComponent<SpriteRenderer>();
        explosion.AddComponent<DestroyWithAnimScript>();

        GameObject shot = Body(GameObject.Prefab("Shot"), "Shot", 0.2f, 0.6f);
        shot.AddComponent<Mover>().speed = 20;
        shot.AddComponent<ShotScript>();

        GameObject ship = Body(GameObject.Prefab("Ship"), "Player", 0.4f, 1);
        ship.AddComponent<AudioSource>().clip = Clip("shot");
        // A child of the ship prefab is a prefab too and is copied with each ship, and Instantiate
        // points the copy's shotSpawnTransform at that copy's own spawn point.
        var shotSpawn = new GameObject("ShotSpawn", ship);
        shotSpawn.transform.localPosition = new Vector3(0, 0.8f);
        PlayerController player = ship.AddComponent<PlayerController>();
        player.yPosition = -8;
        player.shot = shot;
        player.shotSpawnTransform = shotSpawn.transform;
        player.emptySpriteObject = explosion;

        GameObject blocker = Body(GameObject.Prefab("Blocker"), "Blocker", 1, 1);
        // The collider's 1 by 1 size is multiplied by localScale, so a blocker overlaps as a 1.8
        // by 1.8 box.
        blocker.transform.localScale = new Vector3(1.8f, 1.8f, 1);
        blocker.AddComponent<Mover>().speed = -5;
        BlockerScript blockerScript = blocker.AddComponent<BlockerScript>();
        blockerScript.emptySpriteObject = explosion;
        blockerScript.hitSound = Clip("hit");

        // The star keeps the Untagged tag, so View finds stars by their PowerStarScript instead of
        // by tag.
        GameObject star = Body(GameObject.Prefab("PowerStar"), "Untagged", 0.8f, 0.8f);
        star.AddComponent<Mover>();
        star.AddComponent<PowerStarScript>().powerUpSound = Clip("powerup");

        // BlockerScript and PowerStarScript find the controller through this tag in Start;
        // SettingsScript instead needs the GameController on this same object.
        var controllerObject = new GameObject("GameController") { tag = "GameController" };
        controller = controllerObject.AddComponent<GameController>();
        controller.gameCamera = camera;
        controller.boundry = boundary;
        controller.prefabs = new PrefabsCollection { blocker = blocker, player = ship, powerStar = star };
        LeaderBoardScript leaderBoard = controllerObject.AddComponent<LeaderBoardScript>();
        controllerObject.AddComponent<AdvertisementService>();
        SettingsScript settings = controllerObject.AddComponent<SettingsScript>();
        // View treats the first AudioSource as the music, so it must be added before the second
        // one, which has no clip.
        AudioSource music = controllerObject.AddComponent<AudioSource>();
        music.volume = 0.5f;
        music.clip = Clip("music");
        controllerObject.AddComponent<AudioSource>();

        var canvas = new GameObject("Canvas");
        controller.gameplayPanel = new GameObject("gameplay", canvas);
        controller.playButton = Ui<Button>("play", controller.gameplayPanel);
        controller.playText = Ui<Text>("playText", controller.playButton.gameObject);
        controller.playText.text = "Tap to play";
        controller.pauseButton = Ui<Button>("pause", controller.gameplayPanel);
        controller.scoreText = Ui<Text>("score", controller.gameplayPanel);
        controller.bestScoreText = Ui<Text>("best", controller.gameplayPanel);
        controller.instructionsText = Ui<Text>("instructions", controller.gameplayPanel);
        controller.playerDummyImage = Ui<Image>("shipImage", controller.gameplayPanel);
        controller.playerDummyImage.transform.position = new Vector3(0, -4);
        // The menu panel sits under gameplay, so hiding gameplay also hides the settings,
        // howtoplay and leaderboard buttons.
        controller.mainMenuOptionsPanel = new GameObject("menu", controller.gameplayPanel);
        controller.settingsButton = Ui<Button>("settings", controller.mainMenuOptionsPanel);
        controller.howToPlayButton = Ui<Button>("howtoplay", controller.mainMenuOptionsPanel);
        controller.leaderboardButton = leaderBoard.leaderboardButton = Ui<Button>("leaderboard", controller.mainMenuOptionsPanel);

        controller.settingsPanel = new GameObject("settings", canvas);
        // The toggles are also kept on Game for the toggle command and for View.
        settings.soundToggle = soundToggle = Ui<Toggle>("sound", controller.settingsPanel);
        settings.musicToggle = musicToggle = Ui<Toggle>("music", controller.settingsPanel);
        settings.settingsBackButton = Ui<Button>("back", controller.settingsPanel);

        controller.howToPlayPanel = new GameObject("howtoplay", canvas);
        // Two buttons are named back; click takes the first one shown, so the active panel decides
        // which one runs.
        settings.howToPlayBackButton = Ui<Button>("back", controller.howToPlayPanel);

        controller.continueGamePanel = new GameObject("continue", canvas);
        controller.continueButton = Ui<Button>("continue", controller.continueGamePanel);
        controller.noThanksButton = Ui<Button>("nothanks", controller.continueGamePanel);
        controller.continueTimerSlider = Ui<Slider>("countdown", controller.continueGamePanel);
        controller.continueTimerSliderFillImage = Ui<Image>("countdownFill", controller.continueTimerSlider.gameObject);
    }

    private static bool Shown(Behaviour ui) => ui.enabled && ui.gameObject.activeInHierarchy;

    // Carries out one command; says what was wrong with it, or null once it ran.
    public string Command(string line)
    {
        // There is an argument only with exactly two words; any other line is matched whole, so
        // "click" alone gives "no button '' is shown" and "click a b" is an unknown command.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length == 2 ? words[1] : null;
        switch (words.Length == 2 ? words[0] : line.Trim())
        {
            case "click":
                Button button = buttons.FirstOrDefault(b => b.gameObject.name == argument && Shown(b));
                if (button == null)
                {
                    return "no button '" + argument + "' is shown";
                }
                button.onClick.Invoke();
                break;
            case "toggle":
                Toggle toggle = argument == "sound" ? soundToggle : argument == "music" ? musicToggle : null;
                if (toggle == null || !Shown(toggle))
                {
                    return "no toggle '" + argument + "' is shown";
                }
                // Setting isOn through the property fires onValueChanged, so SettingsScript saves
                // the flag just as a tap would.
                toggle.isOn = !toggle.isOn;
                break;
            case "touch":
                // Through Camera.ScreenToWorldPoint with the camera at the origin, x 540 gives
                // world x 0 and the fixed y of 300 gives (300 / 1920 - 0.5) * 20 = -6.875.
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float x) || x < 0 || x > Screen.width)
                {
                    return "touch takes a screen x from 0 to " + Screen.width;
                }
                Input.heldTouch = new Touch { position = new Vector2(x, 300) };
                break;
            case "release":
                Input.heldTouch = null;
                break;
            case "wait":
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                {
                    return "wait takes a number of seconds";
                }
                // Run has already advanced the frames, so no extra Frame follows: wait 1 runs 50
                // frames of 0.02 s and wait 0 runs none.
                Scene.Run(seconds);
                return null;
            default:
                return "unknown command: " + line;
        }
        // Every other command that succeeds is followed by exactly one frame, so its effect shows
        // in the next View.
        Scene.Frame();
        return null;
    }

    // What the screen shows, and what was heard and logged since the last look.
    public string View()
    {
        var lines = new List<string> { "state: " + controller.currentState };
        lines.Add("panels: " + string.Join(", ", new[] { controller.gameplayPanel, controller.settingsPanel, controller.howToPlayPanel, controller.continueGamePanel }
            .Where(p => p.activeInHierarchy).Select(p => p.name)));
        lines.Add("buttons: " + string.Join(", ", buttons.Where(Shown).Select(b => b.gameObject.name)));
        foreach (Text text in new[] { controller.scoreText, controller.bestScoreText, controller.instructionsText, controller.playText }.Where(Shown))
        {
            lines.Add(text.gameObject.name + ": " + text.text.Replace("\n", " / "));
        }
        if (Shown(controller.continueTimerSlider))
        {
            lines.Add("countdown: " + controller.continueTimerSlider.value.ToString("0.00"));
        }
        if (Shown(soundToggle))
        {
            lines.Add("sound: " + (soundToggle.isOn ? "on" : "off") + ", music: " + (musicToggle.isOn ? "on" : "off"));
        }
        lines.Add("background: " + controller.gameCamera.backgroundColor);
        // FindWithTag sees only active scene objects, so this is a live copy of the ship, never
        // the prefab.
        GameObject ship = GameObject.FindWithTag("Player");
        if (ship != null)
        {
            lines.Add("ship: " + (Vector2)ship.transform.position + " " + ship.GetComponent<SpriteRenderer>().color);
        }
        lines.Add("blockers: " + string.Join(" ", GameObject.FindGameObjectsWithTag("Blocker").Select(b => b.GetComponent<BlockerScript>())
            .Select(b => (Vector2)b.transform.position + (b.isDestroyable ? "=" + b.Health : "=X"))));
        lines.Add("stars: " + string.Join(" ", Scene.objects.Select(o => o.GetComponent<PowerStarScript>()).Where(s => s != null)
            .Select(s => s.powerUpType + "" + (Vector2)s.transform.position)));
        lines.Add("shots: " + GameObject.FindGameObjectsWithTag("Shot").Length);
        // Sounds are counted by clip name; the music clip is left out, since the playing line
        // covers it.
        lines.Add("music: " + (controller.GetComponents<AudioSource>()[0].isPlaying ? "playing" : "stopped")
            + "; sounds: " + string.Join(", ", AudioSource.played.Where(s => s != "music").GroupBy(s => s).Select(g => g.Key + " x" + g.Count())));
        lines.AddRange(Debug.lines.Select(l => "log: " + l.Replace("\n", " / ")));
        // Clearing these makes each view report only what was heard and logged since the one
        // before.
        AudioSource.played.Clear();
        Debug.lines.Clear();
        return string.Join("\n", lines);
    }

    public static void Main()
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "shooter");
        Directory.CreateDirectory(folder);
        // The file is named before Launch because PlayerPrefs loads it on first use and never
        // reads it again.
        PlayerPrefs.file = Path.Combine(folder, "prefs.txt");
        Game game = Launch();
        Console.WriteLine(game.View());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // End of input ends the session; each line is echoed, then either its error or the new
            // view is printed.
            Console.WriteLine("> " + line + "\n" + (game.Command(line) ?? game.View()));
        }
    }
}
