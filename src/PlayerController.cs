/*
 * Moves the player toward the first touch and fires shots on a timer, both only while the
 * GameController found by tag is in Playing. GameController sets its limits, fire rate and shot
 * damage; damage and tint live on the shot template, so changes apply to shots fired afterwards.
 * RegisterForDestroy swaps the player for a destruction sprite.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public GameObject emptySpriteObject;
	public float speed = 20f;
    /// <summary>
    /// FixedUpdate pins the body to this y every physics step.
    /// </summary>
    public float yPosition = 0f;
	public GameObject shot;
	public Transform shotSpawnTransform;
    /// <summary>
    /// Seconds between shots; GameController lowers it each wave.
    /// </summary>
    public float fireRate = 0.25f;
    public bool isShieldActive;

    private float nextFire = 0.0f;
    private float xMin;
    private float xMax;
    private Rigidbody2D playerRB2D;
    private GameController gameController;

    void Start () 
	{
        playerRB2D = GetComponent <Rigidbody2D> ();
        GameObject gameControllerObject = GameObject.FindWithTag ("GameController");
        if (null != gameControllerObject)
        {
            gameController = gameControllerObject.GetComponent <GameController>();
        }
        if (null == gameController)
        {
            Debug.Log ("Cannot find 'GameController' script");
        }
	}

    void Update()
    {
        if (gameController.currentState == Utils.GameState.Playing)
        {
            // nextFire holds the earliest next shot time: with fireRate 0.25 at most four shots a
            // second, and none while firing is paused.
            if (gameController.ShouldKeepShooting() && Time.time > nextFire)
            {
                nextFire = Time.time + fireRate;
                Instantiate(shot, shotSpawnTransform.position, shotSpawnTransform.rotation);
            }
        }
    }

    void FixedUpdate ()
	{
        if (gameController.currentState == Utils.GameState.Playing)
        {
            float moveHorizontal = 0f;
            if (Input.touchCount > 0)
            {
                Vector2 touchPos = Input.GetTouch(0).position;
                Vector2 touchWorldPosition = Camera.main.ScreenToWorldPoint(touchPos);
                // Within 0.2 units of the touch x the player stands still; otherwise it moves
                // toward it at full speed, and with no touch it stops.
                if (Mathf.Abs(touchWorldPosition.x - transform.position.x) > 0.2f)
                {
                    if (touchWorldPosition.x < transform.position.x)
                    {
                        moveHorizontal = -1.0f;
                    }
                    else if (touchWorldPosition.x > transform.position.x)
                    {
                        moveHorizontal = 1.0f;
                    }
                }
            }
            Vector2 movement = new Vector2
                (moveHorizontal, 0f);
            playerRB2D.velocity = movement * speed;
            // Clamping keeps x inside the limits and fixes y, e.g. limits of -4 and 4 pull x = 4.3
            // back to 4.
            playerRB2D.position = new Vector2
                (Mathf.Clamp(playerRB2D.position.x, xMin, xMax), yPosition);
        }
    }

    public void SetAxisMovementLimits(float xMin, float xMax)
    {
        this.xMin = xMin;
        this.xMax = xMax;
    }

    /// <summary>
    /// Edits the shot template, so only shots created afterwards carry the new damage, e.g. 2
    /// becomes 3 with the tint for 3.
    /// </summary>
    public void IncreaseShotDamageCount()
    {
        int currentShotDamage = shot.gameObject.GetComponent<ShotScript>().shotDamage;
        currentShotDamage += 1;
        shot.gameObject.GetComponent<ShotScript>().shotDamage = currentShotDamage;
        shot.gameObject.GetComponent<SpriteRenderer>().color = Utils.BGColors.GetShotColor(currentShotDamage);
    }

    public int GetCurrentShotDamage()
    {
        return shot.gameObject.GetComponent<ShotScript>().shotDamage;
    }

    public void SetShotDamage(int damage)
    {
        shot.gameObject.GetComponent<ShotScript>().shotDamage = damage;
        shot.gameObject.GetComponent<SpriteRenderer>().color = Utils.BGColors.GetShotColor(damage);
    }

    /// <summary>
    /// Unlike SetShotDamage(1), uses plain white as the tint.
    /// </summary>
    public void ResetShotDamageCountAndColor()
    {
        shot.gameObject.GetComponent<ShotScript>().shotDamage = 1;
        shot.gameObject.GetComponent<SpriteRenderer>().color = Color.white;
    }

    public void RegisterForDestroy()
	{
        // The destruction sprite is handed this object before Unity destroys it at the end of the
        // frame.
        GameObject destructionSprite = Instantiate(emptySpriteObject, gameObject.transform.position, Quaternion.identity);
        destructionSprite.GetComponent<DestroyWithAnimScript>().SetGameObject(gameObject);
        Destroy(gameObject);
    }

    public void CheckAndPlayShotSound()
    {
        if (PlayerPrefs.GetInt(Utils.StaticStrings.Key_Sounds) == 1)            
        {
            gameObject.GetComponent<AudioSource>().Play();
        }
    }
}
