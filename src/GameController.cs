/*
 * Runs a game in which rows of blockers fall from the top of the camera view toward a player that
 * shoots upward. Start sizes the play area and the columns from the camera and the blocker prefab.
 * The play button calls CheckAndStartGame, which creates the player and starts the SpawnHazards
 * coroutine. GameOver either offers one continue, resumed through the ad listener callbacks, or
 * ends the run and re-arms play after a delay. currentState and a per-run id let a running spawner
 * detect that its run has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Random = UnityEngine.Random;

/// <summary>
/// Templates cloned at runtime; the blocker's collider width and scale also fix how many columns
/// fit across the screen.
/// </summary>
[Serializable]
public class PrefabsCollection
{
    public GameObject blocker;
    public GameObject player;
    public GameObject powerStar;
}

public class GameController : MonoBehaviour, AdsListener
{
    [Header ("Prefabs")]
	public Camera gameCamera;
	public GameObject boundry;
	public PrefabsCollection prefabs;

	[Header ("GamePlay Values")]
    public float blockerInitialSpeed = -5.0f;
    public float playerInitialFireRate = 0.25f;

    public int blockerInitialRowCount = 5;
    /// <summary>
    /// With 4, blockerWaveCount values 2, 4, 6 add a row, and 4, 8 also raise shot damage, per the
    /// check at the end of each wave.
    /// </summary>
    public int rowCountForShotPowerIncrease = 4;
	/// <summary>
	/// Integer Random.Range excludes its upper bound, so 1 and 10 give health 1 to 9; both bounds
	/// rise by 1 every wave.
	/// </summary>
	public int minBlockerHealth = 1;
	public int maxBlockerHealth = 10;

	/// <summary>
	/// Each row waits the lower limit, then a random time between both limits; both shrink by 0.15
	/// per wave.
	/// </summary>
	public float spawnWaitLowerLimit = 3.0f;
	public float spawnWaitUpperLimit = 4.5f;
	/// <summary>
	/// Also sets the length of the speed-up pause, the background fade, the camera shake and the
	/// delay before replay.
	/// </summary>
	public float startWait = 3.0f;
	public float waveWait = 4.5f;
    public float continueGameTimerDuration = 5f;

    private int currentBlockersRowCount;
    private int currentMinBlockerHealth;
    private int currentMaxBlockerHealth;

    private float currentSpawnWaitLowerLimit;
    private float currentSpawnWaitUpperLimit;

    public Utils.GameState currentState;
    private long score;

    /// <summary>
    /// Set on each new game and cleared when the continue prompt opens, so a run gets at most one
    /// continue.
    /// </summary>
    private bool isContinueOptionAvailable = false;
    private bool isContinueTimerRunning = false;
    private float continueRemainingTime;
    private float currentFireRate;
    private int currentShotDamage;
	private float cameraWidth;
	private float cameraHeight;
	private float blockerWidth;
	private int noOfBlockersInRow;
	/// <summary>
	/// World x at which each column's blockers spawn, in ascending order.
	/// </summary>
	private float[] blockersPosArray;
    private bool keepShooting = false;
    private PlayerController currentPlayerController;
    private bool isBGColorChanging = false;
    private Color currentBGColor;
    private Color nextBGColor;
    /// <summary>
    /// One timer shared by the background fade and the idle player image slide; starting either
    /// resets it to 0.
    /// </summary>
    private float currentColorChangeTime = 0.0f;
    private bool isPlayerImageTranslating = false;
    private Vector2 playerDummyImageFromYPos;
    private Vector2 playerDummyImageFinalYPos;
    private bool isGamePaused = false;
    private int blockerWaveCount = 0;
    private AudioSource bgMusicAudioSource;
    private AudioSource soundsAudioSource;
    /// <summary>
    /// Id of the current run; SpawnHazards captures it and quits once it changes.
    /// </summary>
    private int uniqueGameId = 0;
    private Coroutine spawnHazardCoroutine;

    [Header ("UI Panels")]
    public GameObject settingsPanel;
    public GameObject gameplayPanel;
    public GameObject howToPlayPanel;
    public GameObject mainMenuOptionsPanel;
    public GameObject continueGamePanel;

    [Header ("UI Components")]
    public Button playButton;
    public Text playText;
    public Button settingsButton;
    public Button howToPlayButton;
    public Button leaderboardButton;
    public Button pauseButton;
    public Image playerDummyImage;
    public Button continueButton;
    public Button noThanksButton;
    public Slider continueTimerSlider;
    public Image continueTimerSliderFillImage;
    public Text instructionsText;
    public Text scoreText;
    public Text bestScoreText;

    /// <summary>
    /// Order matters: camera size and columns are computed before the boundary collider is sized
    /// from them, and audio sources are assigned before music is checked.
    /// </summary>
    void Start ()
    {
        //setting up bg color
        gameCamera.backgroundColor = Utils.BGColors.GetBaseColor();

        //setting up pest score
        SetBestScore();

        //launch first game panel and setting game state
        gameplayPanel.SetActive(true);
        settingsPanel.SetActive(false);
        currentState = Utils.GameState.ReadyToPlay;
        keepShooting = false;
        pauseButton.gameObject.SetActive(false);
        instructionsText.enabled = false;
        scoreText.enabled = false;

        //setting up intitial panel ui
        ShowPanel(Utils.PanelType.GamePlayPanel);

        //caculating camera and blocker region bounds
        SetInitialValues();

        //settig boundry
        SetBoundarySize();

        //setting up onclick listeners
        SetClickEvents();

        //initialize audio source
        InitMusicAndSound();

        //check and play bg music
        CheckAndPlayBGMusic();

        //show player in motion at start
        StartCoroutine (ShowPlayerDummyImageWithAnimation());
    }

    private void Update()
    {
        if(isBGColorChanging)
        {
            // t runs from 0 to 1 over startWait seconds; with startWait 3 the colour is half way
            // after 1.5 s.
            gameCamera.backgroundColor = Color.Lerp(currentBGColor, nextBGColor, currentColorChangeTime / startWait);
            if (currentColorChangeTime >= startWait)
            {
                isBGColorChanging = false;
            }
            else
            {
                currentColorChangeTime += Time.deltaTime;
            }
        }

        // Slides the idle player image up 50 units and fades it in over 0.3 s.
        if(isPlayerImageTranslating)
        {
            playerDummyImage.transform.position = Vector2.Lerp
                (playerDummyImageFromYPos, playerDummyImageFinalYPos, currentColorChangeTime / 0.3f);
            playerDummyImage.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, currentColorChangeTime / 0.3f);
            if (currentColorChangeTime >= 0.3f)
            {
                isPlayerImageTranslating = false;
                if (currentState == Utils.GameState.Playing)
                {
                    playerDummyImage.enabled = false;
                }
            }
            else
            {
                currentColorChangeTime += Time.deltaTime;
                if (currentState == Utils.GameState.Playing)
                {
                    // Once a game is playing, jumping the timer past 0.3 ends the slide on the
                    // next frame, which then hides the image.
                    currentColorChangeTime = 1f;
                }
            }
        }

        if(isContinueTimerRunning)
        {
            if(continueRemainingTime <= 0)
            {
                isContinueTimerRunning = false;
                if(currentState == Utils.GameState.ContinuePending)
                {
                    OnNoThanksClicked();
                }
            }
            else
            {
                continueRemainingTime -= Time.deltaTime;
                // With duration 5 and 2 s left the slider shows 0.4 and the fill is 40% of the way
                // from red to white.
                float percentageRemaining = continueRemainingTime / continueGameTimerDuration;
                continueTimerSlider.value = percentageRemaining;
                continueTimerSliderFillImage.color = Color.Lerp(Color.red, Color.white, percentageRemaining);
            }
        }
    }

    /// <summary>
    /// Acts only in ReadyToPlay, so a tap while playing, at the continue prompt or during the
    /// post-game delay is ignored.
    /// </summary>
    private void CheckAndStartGame()
    {
        if (currentState == Utils.GameState.ReadyToPlay)
        {
            isContinueOptionAvailable = true;
            playButton.gameObject.SetActive(false);
            mainMenuOptionsPanel.gameObject.SetActive(false);
            bestScoreText.enabled = false;
            playerDummyImage.enabled = false;
            keepShooting = true;

            //initialize score
            score = 0;
            AddScore(0);
            scoreText.enabled = true;

            //display pause button
            pauseButton.gameObject.SetActive(true);

            instructionsText.enabled = false;

            //setting blocker wave properties
            currentBlockersRowCount = blockerInitialRowCount;
            currentMinBlockerHealth = minBlockerHealth;
            currentMaxBlockerHealth = maxBlockerHealth;
            currentSpawnWaitLowerLimit = spawnWaitLowerLimit;
            currentSpawnWaitUpperLimit = spawnWaitUpperLimit;
            // Resets the prefab, undoing earlier waves' speed-ups; Mover reads speed when a
            // blocker starts, so falling blockers keep theirs.
            prefabs.blocker.gameObject.GetComponent<Mover>().speed = blockerInitialSpeed;

            //initialize player
            InstantiateNewPlayer(false);

            blockerWaveCount = 0;
            // Runs after InstantiateNewPlayer, which already set damage 1, to also turn the shot
            // tint white.
            currentPlayerController.ResetShotDamageCountAndColor();
            currentState = Utils.GameState.Playing;
            // A fresh id makes any spawner left from an earlier run fail its abort check.
            GenerateGameUniqueId();

            //start wave spawning
            spawnHazardCoroutine = StartCoroutine(SpawnHazards());
        }
    }

    /// <summary>
    /// Derives play-area size and column positions, e.g. orthographic size 10 on a 1080x1920 screen
    /// gives height 20 and width 11.25; a 1.5-wide blocker then fits 7 columns, 1.65 apart.
    /// </summary>
    private void SetInitialValues()
    {
        cameraHeight = 2 * gameCamera.orthographicSize;
        cameraWidth = cameraHeight / Screen.height * Screen.width;

        BoxCollider2D collider = prefabs.blocker.gameObject.GetComponent<BoxCollider2D>();
        blockerWidth = collider.size.x * prefabs.blocker.gameObject.transform.localScale.x;
        noOfBlockersInRow = (int)(cameraWidth / blockerWidth);
        blockersPosArray = new float[noOfBlockersInRow];
        float distanceBetweenBlockers = blockerWidth + 0.15f;

        // Odd counts put a column at x = 0: 7 columns span -4.95 to 4.95. Even counts add half a
        // blocker: 6 columns of that size span -4.2 to 4.05.
        if (noOfBlockersInRow % 2 == 0)
        {
            for (int i = 0; i < noOfBlockersInRow; i++)
            {
                blockersPosArray[i] = (i - (noOfBlockersInRow / 2)) * distanceBetweenBlockers +(blockerWidth / 2);
            }
        }
        else
        {
            for (int i = 0; i < noOfBlockersInRow; i++)
            {
                blockersPosArray[i] = (i - (noOfBlockersInRow / 2)) * distanceBetweenBlockers;
            }
        }
    }

    private void SetBoundarySize()
    {
        BoxCollider2D collider = boundry.GetComponent<BoxCollider2D>();
        collider.size = new Vector2(cameraWidth, cameraHeight);
    }

    /// <summary>
    /// Each wave drops currentBlockersRowCount rows, each a full line with one indestructible
    /// blocker plus two loose blockers; one random row also drops a kill-all star, and one a shield
    /// star. A speed-up pause then hardens the next wave.
    /// </summary>
    IEnumerator SpawnHazards ()
	{
		yield return new WaitForSeconds (startWait);
        playerDummyImage.enabled = false;
        DestroyAllVisibleBlocker(false);

        int arrMidPos = noOfBlockersInRow / 2;
        int arrMidMidPos = arrMidPos / 2;

        // Captured after the opening delay; a later GenerateGameUniqueId makes this coroutine stop
        // at its next check.
        int currentGameId = uniqueGameId;

		while (true) 
		{
            // Integer Random.Range excludes the upper bound, so with 5 rows the stars come after
            // one of rows 0 to 3.
            int randomForShieldStarFall = Random.Range(0, currentBlockersRowCount - 1);
            int randomForKillAllStarFall = Random.Range(0, currentBlockersRowCount - 1);

            for (int i = 0; i < currentBlockersRowCount; i++)
			{
                // Range 1 to n-3 keeps the indestructible blocker off the edges; with 7 columns it
                // lands in column 1 to 4.
                int randomForNonDestroyable = Random.Range(1, noOfBlockersInRow - 2);

                for (int j = 0; j < noOfBlockersInRow; j++)
                {
                    SpawnSingleBlocker(blockersPosArray[j], randomForNonDestroyable != j);
                }

                yield return new WaitForSeconds(currentSpawnWaitLowerLimit);

				// The game may have ended or been continued during any wait, so a check follows
				// each yield.
				if(CheckIfShouldAbortGame(currentGameId))
				{
					yield break;
				}

                //increase shield power with frequency between wave length
                if (i == randomForShieldStarFall)
                {
                    if (!currentPlayerController.isShieldActive)
                    {
                        SpawnPowerStar(Utils.PowerUpType.Shield);
                    }
                }

                //increase kill all power with frequency between wave length
                if (i == randomForKillAllStarFall)
                {
                    SpawnPowerStar(Utils.PowerUpType.KillAll);
                }

                //for two single blockers in center
                for (int j = 0; j < 2; j++)
                {
                    // Loose blockers go near columns n/2/2 and n/2 + n/2/2, moved up to one
                    // blocker width either way; with 7 columns, columns 1 and 4.
                    float randomOffsetMax = Random.Range(-blockerWidth, blockerWidth);
                    SpawnSingleBlocker
                        (blockersPosArray[j == 0 ? arrMidMidPos : (arrMidPos + arrMidMidPos)] + randomOffsetMax, true);
                }

                yield return new WaitForSeconds(Random.Range(currentSpawnWaitLowerLimit, currentSpawnWaitUpperLimit));

                if (CheckIfShouldAbortGame(currentGameId))
                {
                    yield break;
                }
            }

            yield return new WaitForSeconds (currentSpawnWaitUpperLimit);

            if (CheckIfShouldAbortGame(currentGameId))
            {
                yield break;
            }

            keepShooting = false;
            instructionsText.text = "Hold tight !\nwe are speeding up";
            instructionsText.enabled = true;
            ChangeBGColor(false);

            //to add shake effect 
            gameCamera.GetComponent<CameraScript>().StartCameraShake(startWait);

            yield return new WaitForSeconds(startWait);
            instructionsText.enabled = false;
            keepShooting = true;

            //increasing speed
            prefabs.blocker.gameObject.GetComponent<Mover>().speed -= 1;

            //decreasing fire rate
            if (currentPlayerController.fireRate > 0.15f)
            {
                // Lowers the shot interval by 0.015 while above 0.15; from 0.25 it stops near
                // 0.145 after seven waves.
                currentPlayerController.fireRate -= 0.015f;
            }

            //increasing spawn speed
            if (currentSpawnWaitLowerLimit > 0.2f)
            {
                // Both waits shrink by 0.15 per wave down to a floor: from 3.0 the lower stops
                // near 0.15, from 4.5 the upper near 0.45.
                currentSpawnWaitLowerLimit -= 0.15f;
            }

            if (currentSpawnWaitUpperLimit > 0.5f)
            {
                currentSpawnWaitUpperLimit -= 0.15f;
            }

            currentMinBlockerHealth++;
            currentMaxBlockerHealth++;

            blockerWaveCount++;
            // Multiplication binds before %, so this tests (2 * waves) %
            // rowCountForShotPowerIncrease; with 4, rows grow every second wave, damage every
            // fourth.
            if (2 * blockerWaveCount % rowCountForShotPowerIncrease == 0)
            {
                //increasing wave depth
                currentBlockersRowCount++;

                //increasing shot damage
                if (blockerWaveCount % rowCountForShotPowerIncrease == 0)
                {
                    currentPlayerController.IncreaseShotDamageCount();
                }
            }

            if (CheckIfShouldAbortGame(currentGameId))
            {
                yield break;
            }
        }

    }

	/// <summary>
	/// True once the run has left Playing or a new id has replaced the one the coroutine captured.
	/// </summary>
	private bool CheckIfShouldAbortGame(int currentGameId)
	{
		return currentState != Utils.GameState.Playing || currentGameId != uniqueGameId;
	}

    private void SpawnSingleBlocker(float xPos, bool isDestroyable)
    {
        Vector2 spawnPosition = new Vector2(xPos, cameraHeight / 2);
        GameObject blocker = Instantiate(prefabs.blocker, spawnPosition, Quaternion.identity);
        BlockerScript blockerScript = blocker.GetComponent<BlockerScript>();
        blockerScript.SetBlockerType(isDestroyable ? Utils.BlockerType.Destroyable : Utils.BlockerType.NonDestroyable);
        if (isDestroyable)
        {
            blockerScript.Health = Random.Range(currentMinBlockerHealth, currentMaxBlockerHealth);
        }
    }

    /// <summary>
    /// Drops a star at a random x between the outer columns, with speed from initial minus 10 to
    /// initial: -5 gives -15 to -5.
    /// </summary>
    private void SpawnPowerStar(Utils.PowerUpType type)
    {
        Vector2 spawnPosition = new Vector2
            (Random.Range(blockersPosArray[0], blockersPosArray[blockersPosArray.Length - 1]), cameraHeight / 2);
        GameObject powerStar = Instantiate(prefabs.powerStar, spawnPosition, Quaternion.identity);
        powerStar.GetComponent<PowerStarScript>().SetPowerUpType(type);
        powerStar.GetComponent<Mover>().speed = Random.Range(blockerInitialSpeed - 10, blockerInitialSpeed);
    }

    /// <summary>
    /// Finds blockers by tag; with shouldAddScore each destroyable one adds its Health to the
    /// score, which is how the kill-all star pays out.
    /// </summary>
    private void DestroyAllVisibleBlocker(bool shouldAddScore)
    {
        GameObject[] blockers = GameObject.FindGameObjectsWithTag("Blocker");

        foreach (GameObject blocker in blockers)
        {
            //AddScore
            if (shouldAddScore && blocker.gameObject.GetComponent<BlockerScript>().isDestroyable)
            {
                AddScore(blocker.gameObject.GetComponent<BlockerScript>().Health);
            }
            blocker.GetComponent<BlockerScript>().RegisterForDestroy();
        }
    }

    /// <summary>
    /// Spawns the player at (0, -13) and sets its limits; after a continue it restores the saved
    /// fire rate and damage, otherwise the starting values.
    /// </summary>
    private void InstantiateNewPlayer(bool isFromContinue)
    {
        Vector2 playerSpawnPosition = new Vector2(0, -13.0f);
        GameObject player = Instantiate(prefabs.player, playerSpawnPosition, Quaternion.identity);
        if (null != player)
        {
            currentPlayerController = player.GetComponent<PlayerController>();
        }
        if (null == currentPlayerController)
        {
            Debug.Log("Cannot find 'PlayerController' script");
        }
        // With orthographic size 10 the player may move between x = -4 and 4.
        float xLimit = (gameCamera.orthographicSize / 2) - 1.0f;
        currentPlayerController.SetAxisMovementLimits(-xLimit, xLimit);

        if (isFromContinue)
        {
            currentPlayerController.fireRate = currentFireRate;
            currentPlayerController.SetShotDamage(currentShotDamage);
        }
        else
        {
            currentPlayerController.fireRate = playerInitialFireRate;
            currentPlayerController.SetShotDamage(1);
        }
    }

    /// <summary>
    /// The first death with a continue available saves the player's stats, clears blockers and
    /// opens the prompt with a countdown. Declining, timing out or skipping the ad calls this
    /// again, which shows the final score and re-arms play.
    /// </summary>
    public void GameOver()
    {
        // On the second call the player is already destroyed, and Unity's destroyed-object check
        // makes it compare equal to null, so the saved values stand.
        if (null != currentPlayerController)
        {
            currentShotDamage = currentPlayerController.GetCurrentShotDamage();
            currentFireRate = currentPlayerController.fireRate;
            currentPlayerController.RegisterForDestroy();
        }
        StopCoroutine(spawnHazardCoroutine);

        if (isContinueOptionAvailable)
        {
            currentState = Utils.GameState.ContinuePending;
            isContinueOptionAvailable = false;
            DestroyAllVisibleBlocker(false);
            ShowPanel(Utils.PanelType.ContinueGamePanel);
            continueRemainingTime = continueGameTimerDuration;
            isContinueTimerRunning = true;
        }
        else
        {
            ShowPanel(Utils.PanelType.GamePlayPanel);
            pauseButton.gameObject.SetActive(false);
            currentState = Utils.GameState.GameOver;
            scoreText.enabled = false;
            // CheckIfBestScore stores and reports a new best before EnableRestartGameOption
            // refreshes the best label from storage.
            string gameOverString = "Game over\nYour final score is " + score;
            if (CheckIfBestScore())
            {
                gameOverString += "\nYou made a high score.";
            }
            instructionsText.text = gameOverString;
            instructionsText.enabled = true;
            ChangeBGColor(true);
            StartCoroutine(EnableRestartGameOption());
        }
    }

    /// <summary>
    /// After startWait it clears blockers and restores the menu; the state changes last, so play is
    /// accepted only once the menu is back.
    /// </summary>
    IEnumerator EnableRestartGameOption()
    {
        yield return new WaitForSeconds(startWait);
        DestroyAllVisibleBlocker(false);
        playText.text = "Tap to replay";
        playButton.gameObject.SetActive(true);
        mainMenuOptionsPanel.gameObject.SetActive(true);
        SetBestScore();
        StartCoroutine(ShowPlayerDummyImageWithAnimation());
        currentState = Utils.GameState.ReadyToPlay;
        yield return null;
    }

    public bool ShouldKeepShooting()
    {
        return keepShooting;
    }

    /// <summary>
    /// Shield marks the player and tints it green; ShieldDestroyed restores white; KillAll vibrates
    /// and clears all blockers for points.
    /// </summary>
    public void ApplyPlayerPowerUp(Utils.PowerUpType type)
    {
        switch (type)
        {
            case Utils.PowerUpType.Shield:
                currentPlayerController.isShieldActive = true;
                currentPlayerController.gameObject.GetComponent<SpriteRenderer>().color = Color.green;
                break;
            case Utils.PowerUpType.ShieldDestroyed:
                currentPlayerController.gameObject.GetComponent<SpriteRenderer>().color = Color.white;
                break;
            case Utils.PowerUpType.KillAll:
                VibrateDevice();
                DestroyAllVisibleBlocker(true);
                break;
        }
    }

    /// <summary>
    /// Draws 1 to 9999 until the value differs from the current id, so consecutive runs never share
    /// an id.
    /// </summary>
    private void GenerateGameUniqueId()
    {
        int generatedId = 0;
        while (generatedId <= 0 || generatedId == uniqueGameId)
        {
            generatedId = Random.Range(1, 10000);
        }
        uniqueGameId = generatedId;
    }

    //ui related

    private void SetClickEvents()
    {
        settingsButton.onClick.AddListener(() => { ShowPanel(Utils.PanelType.SettingsPanel); });
        howToPlayButton.onClick.AddListener(() => { ShowPanel(Utils.PanelType.InstructionsPanel); });
        playButton.onClick.AddListener(OnPlayClicked);
        pauseButton.onClick.AddListener(OnPauseButtonClicked);
        continueButton.onClick.AddListener(OnContinueGameClicked);
        noThanksButton.onClick.AddListener(OnNoThanksClicked);
    }

    /// <summary>
    /// The play button doubles as resume: while paused it restores time and music, otherwise it
    /// tries to start a game.
    /// </summary>
    private void OnPlayClicked()
    {
        if (isGamePaused)
        {
            isGamePaused = false;
            CheckAndPlayBGMusic();
            Time.timeScale = 1;
            pauseButton.gameObject.SetActive(true);
            playButton.gameObject.SetActive(false);
        }
        else
        {
            CheckAndStartGame();
        }
    }

    private void OnPauseButtonClicked()
    {
        isGamePaused = true;
        CheckAndPlayBGMusic();
        // timeScale 0 freezes the spawner's waits, physics and the continue countdown, while the
        // state stays Playing.
        Time.timeScale = 0;
        pauseButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(true);
        playText.text = "Tap to resume";
    }

    /// <summary>
    /// Stops the countdown so it cannot decline while the ad plays; the outcome arrives through the
    /// AdsListener methods.
    /// </summary>
    private void OnContinueGameClicked()
    {
        isContinueTimerRunning = false;
        gameObject.GetComponent<AdvertisementService>().ShowAd (this);
    }

    /// <summary>
    /// With the continue already used, GameOver takes the final game-over branch.
    /// </summary>
    private void OnNoThanksClicked()
    {
        isContinueTimerRunning = false;
        GameOver();
    }

    void AdsListener.OnCompleteVideoWatch()
    {
        // A new id makes any spawner from before the death stop at its next check.
        GenerateGameUniqueId();
        ShowPanel(Utils.PanelType.GamePlayPanel);
        InstantiateNewPlayer(true);
        // A death during "Hold tight" left shooting off and its text shown.
        keepShooting = true;
        instructionsText.enabled = false;
        currentState = Utils.GameState.Playing;
        spawnHazardCoroutine = StartCoroutine(SpawnHazards());
    }

    void AdsListener.OnSkippedVideo()
    {
        OnNoThanksClicked();
    }

    void ChangeBGColor(bool isBaseColor)
    {
        currentBGColor = gameCamera.backgroundColor;
        nextBGColor = isBaseColor ? Utils.BGColors.GetBaseColor() : Utils.BGColors.GetRandomBackgroundColor();
        currentColorChangeTime = 0f;
        isBGColorChanging = true;
    }

    private IEnumerator ShowPlayerDummyImageWithAnimation()
    {
        playerDummyImageFinalYPos = new Vector2(playerDummyImage.gameObject.transform.position.x, playerDummyImage.gameObject.transform.position.y);
        playerDummyImageFromYPos = new Vector2(playerDummyImage.gameObject.transform.position.x, playerDummyImage.gameObject.transform.position.y - 50f);
        playerDummyImage.color = new Color(1f, 1f, 1f, 0f);
        playerDummyImage.enabled = false;

        yield return new WaitForSeconds(0.25f);

        currentColorChangeTime = 0.0f;
        playerDummyImage.enabled = true;
        isPlayerImageTranslating = true;

        yield return null;
    }

	//to show panels based on the panel type
    public void ShowPanel (Utils.PanelType type)
    {
        howToPlayPanel.SetActive(type == Utils.PanelType.InstructionsPanel);
        continueGamePanel.SetActive(type == Utils.PanelType.ContinueGamePanel);
        settingsPanel.SetActive(type == Utils.PanelType.SettingsPanel);
        gameplayPanel.SetActive(type == Utils.PanelType.GamePlayPanel);
    }

    public void AddScore(int deltaScore)
    {
        score += deltaScore;
        scoreText.text = score.ToString();
    }

    /// <summary>
    /// The best score is stored as a string and parsed as a long; if it is missing or not above 0,
    /// the key is set to "0" and the label hidden.
    /// </summary>
    private void SetBestScore()
    {
        if (PlayerPrefs.HasKey(Utils.StaticStrings.Key_BestScore)
            && Convert.ToInt64(PlayerPrefs.GetString(Utils.StaticStrings.Key_BestScore)) > 0)
        {
            bestScoreText.text = ("BEST : " + PlayerPrefs.GetString(Utils.StaticStrings.Key_BestScore));
            bestScoreText.enabled = true;
        }
        else
        {
            PlayerPrefs.SetString(Utils.StaticStrings.Key_BestScore, "0");
            bestScoreText.enabled = false;
        }
    }

	//to check best score for leader boards
    private bool CheckIfBestScore()
    {
        // A missing key or a strictly higher score saves and reports the new best: stored 120 and
        // score 150 writes 150 and returns true, while 120 returns false.
        if (!PlayerPrefs.HasKey(Utils.StaticStrings.Key_BestScore) ||
            score > Convert.ToInt64(PlayerPrefs.GetString(Utils.StaticStrings.Key_BestScore)))
        {
            PlayerPrefs.SetString(Utils.StaticStrings.Key_BestScore, score.ToString());
            gameObject.GetComponent<LeaderBoardScript>().ReportScore(score);
            return true;
        }
        return false;
    }
    
    private void InitMusicAndSound()
    {
        // Sources are told apart by volume: below 1 is background music, otherwise effects; with
        // several of one kind the last wins.
        AudioSource[] audioSources = gameObject.GetComponents<AudioSource>();
        foreach (AudioSource source in audioSources)
        {
            if (source.volume < 1)
            {
                bgMusicAudioSource = source;
            }
            else
            {
                soundsAudioSource = source;
            }
        }
        if (!PlayerPrefs.HasKey(Utils.StaticStrings.Key_Sounds))
        {
            PlayerPrefs.SetInt(Utils.StaticStrings.Key_Sounds, 1);
            PlayerPrefs.SetInt(Utils.StaticStrings.Key_Music, 1);
        }
    }

    /// <summary>
    /// Plays when the music setting is 1 and the game is not paused, else pauses, so calling it
    /// after a pause or setting change brings music in line.
    /// </summary>
    public void CheckAndPlayBGMusic()
    {
        if (PlayerPrefs.GetInt(Utils.StaticStrings.Key_Music) == 1 && !isGamePaused 
            && null != bgMusicAudioSource)
        {
            bgMusicAudioSource.Play();
        }
        else
        {
            bgMusicAudioSource.Pause();
        }
    }

    public void CheckAndPlaySound(AudioClip audioClip)
    {
        // One shared source plays each clip, so starting a sound cuts off the one before.
        if (PlayerPrefs.GetInt(Utils.StaticStrings.Key_Sounds) == 1
            && null != soundsAudioSource)
        {
            soundsAudioSource.clip = audioClip;
            soundsAudioSource.Play();
        }
    }

    private void VibrateDevice()
    {
        Handheld.Vibrate();
    }
}
