/*
 * Decides what a blocker does when something enters it: a shot is always removed and, on a
 * destroyable blocker with health left, deals damage that is added to the score and may destroy
 * it; the ship with a shield loses it and destroys the blocker, and without one ends the game
 * while play is on. The controller is found by its tag in Start.
 */
using UnityEngine;

public class BlockerScript : MonoBehaviour
{
    public GameObject emptySpriteObject;
    public AudioClip hitSound;
    public int Health;
    public bool isDestroyable;

    private GameController gameController;

    void Start()
    {
        gameController = GameObject.FindWithTag("GameController").GetComponent<GameController>();
    }

    public void SetBlockerType(Utils.BlockerType type)
    {
        isDestroyable = type == Utils.BlockerType.Destroyable;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Shot"))
        {
            Destroy(other.gameObject);
            if (isDestroyable && Health > 0)
            {
                // Damage is capped at the remaining health, so the score rises by at most what was
                // left: a shot of 3 on Health 2 adds 2 and leaves 0.
                int damage = Mathf.Min(other.GetComponent<ShotScript>().shotDamage, Health);
                Health -= damage;
                gameController.AddScore(damage);
                gameController.CheckAndPlaySound(hitSound);
                if (Health == 0)
                {
                    RegisterForDestroy();
                }
            }
        }
        else if (other.CompareTag("Player"))
        {
            PlayerController player = other.GetComponent<PlayerController>();
            if (player.isShieldActive)
            {
                player.isShieldActive = false;
                gameController.ApplyPlayerPowerUp(Utils.PowerUpType.ShieldDestroyed);
                RegisterForDestroy();
            }
            else if (gameController.currentState == Utils.GameState.Playing)
            {
                // Two blockers can touch the ship in one step; only the first ends the game.
                gameController.GameOver();
            }
        }
    }

    public void RegisterForDestroy()
    {
        GameObject destructionSprite = Instantiate(emptySpriteObject, gameObject.transform.position, Quaternion.identity);
        destructionSprite.GetComponent<DestroyWithAnimScript>().SetGameObject(gameObject);
        Destroy(gameObject);
    }
}
