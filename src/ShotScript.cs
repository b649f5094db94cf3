/*
 * A new shot asks the live ship, if there is one, to play the firing sound.
 */
using UnityEngine;

public class ShotScript : MonoBehaviour
{
    public int shotDamage = 1;

    void Start()
    {
        GameObject player = GameObject.FindWithTag("Player");
        if (null != player)
        {
            player.GetComponent<PlayerController>().CheckAndPlayShotSound();
        }
    }
}
