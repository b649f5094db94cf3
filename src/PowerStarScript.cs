/*
 * On touching the ship, a star passes the powerUpType set by SetPowerUpType to the controller
 * found by tag, plays its sound through it and removes itself.
 */
using UnityEngine;

public class PowerStarScript : MonoBehaviour
{
    public AudioClip powerUpSound;
    public Utils.PowerUpType powerUpType;

    private GameController gameController;

    void Start()
    {
        gameController = GameObject.FindWithTag("GameController").GetComponent<GameController>();
    }

    public void SetPowerUpType(Utils.PowerUpType type)
    {
        powerUpType = type;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            gameController.ApplyPlayerPowerUp(powerUpType);
            gameController.CheckAndPlaySound(powerUpSound);
            Destroy(gameObject);
        }
    }
}
