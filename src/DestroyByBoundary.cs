using UnityEngine;

//on the boundary, whose collider covers the screen: what leaves it is gone
public class DestroyByBoundary : MonoBehaviour
{
    void OnTriggerExit2D(Collider2D other)
    {
        Destroy(other.gameObject);
    }
}
