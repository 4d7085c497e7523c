/*
 * A sprite marker tied to a Corps. It starts inactive and destroys itself as soon as its corps is
 * gone. After FadeOut, it blends toward transparent every frame until it destroys itself.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    bool fadingOut = false;
    float fader = 0;

    SpriteRenderer spriteRenderer;

    public Sprite SpriteDot;
    public Sprite SpriteArrow;

    public Corps LinkedCorps = null;


    void Awake ( )
    {
        spriteRenderer = GetComponent<SpriteRenderer> ( );
        gameObject.SetActive ( false );
    }

    public void SetColor ( Color c )
    {
        spriteRenderer.color = c;
    }

    void Update ( )
    {
        if ( LinkedCorps == null )
        {
            Destroy ( gameObject );
            return;
        }

        if ( fadingOut )
        {
            spriteRenderer.color = Color.Lerp ( spriteRenderer.color, Color.clear, fader );
            if ( fader >= 1 || Mathf.Approximately ( fader, 1 ) )
            {
                Destroy ( gameObject );
            }
            // fader grows by 0.1 per second, so destruction comes about ten seconds after FadeOut.
            // Each Lerp starts from the already-faded color, so the sprite looks clear well before
            // then.
            fader += 0.1f * Time.deltaTime;
        }
    }

    public void FadeOut ( )
    {
        fadingOut = true;
    }
}
