/*
 * Makes a sprite rise at 0.1 units per second and fade from white to clear over 0.15 units of
 * travel (about 1.5 seconds), then destroys its own object.
 */
using UnityEngine;

public class FieldSymbol : MonoBehaviour
{
    SpriteRenderer SR;
    float Distance = 0;

    void Awake()
    {
        SR = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        float movSpeed = 0.1f;
        float destDistance = 0.15f;

        Distance += Time.deltaTime * movSpeed;

        transform.Translate(Vector2.up * Time.deltaTime * movSpeed);

        // Distance travelled as a share of the fade distance; at 1 or more the symbol is fully
        // clear and removed.
        float ratio = Distance / destDistance;

        SR.color = Color.Lerp(Color.white, Color.clear, ratio);

        if (ratio >= 1)
        {
            Destroy(gameObject);
        }
    }
}
