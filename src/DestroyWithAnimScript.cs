/*
 * The dying object must still be readable when SetGameObject runs; the coroutine then sets alpha
 * and scale every frame from the colour and scale it read once, and the effect destroys itself
 * after animationDuration seconds.
 */
using System.Collections;
using UnityEngine;

public class DestroyWithAnimScript : MonoBehaviour
{
    public float animationDuration = 0.3f;

    //takes the dying object's look and place, then grows and fades out
    public void SetGameObject(GameObject dyingObject)
    {
        transform.position = dyingObject.transform.position;
        transform.localScale = dyingObject.transform.localScale;
        GetComponent<SpriteRenderer>().color = dyingObject.GetComponent<SpriteRenderer>().color;
        StartCoroutine(PlayDestroyAnimation());
    }

    IEnumerator PlayDestroyAnimation()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color color = sprite.color;
        Vector3 scale = transform.localScale;
        for (float time = 0f; time < animationDuration; time += Time.deltaTime)
        {
            // At 0.15 s of 0.3, progress is 0.5: alpha becomes 0.5 whatever it was, and scale 1.5
            // times the start.
            float progress = time / animationDuration;
            sprite.color = new Color(color.r, color.g, color.b, 1f - progress);
            transform.localScale = scale * (1f + progress);
            yield return null;
        }
        Destroy(gameObject);
    }
}
