using UnityEngine;

public class FieldSymbol : MonoBehaviour
{
    SpriteRenderer SR;
    float Way = 0;

    void Awake()
    {
        SR = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        float movSpeed = 0.1f;
        float destTime = 0.15f;

        Way += Time.deltaTime * movSpeed;

        transform.Translate(Vector2.up * Time.deltaTime * movSpeed);

        float ratio = Way / destTime;

        SR.color = Color.Lerp(Color.white, Color.clear, ratio);

        if (ratio >= 1)
        {
            Destroy(gameObject);
        }
    }
}
