/*
 * Sets a constant velocity once at start: up axis times speed.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
	public float speed;

	void Start ()
	{
		GetComponent<Rigidbody2D>().velocity = transform.up * speed;
	}
}
