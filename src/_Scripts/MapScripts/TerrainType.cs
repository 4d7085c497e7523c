/*
 * Holds a terrain's flags and sprite variants, and picks the sprite to draw from the active
 * camera's zoom and the parent Province's ScaleLevel.
 */
using UnityEngine;

public class TerrainType : MonoBehaviour
{
	public string Name;
    public Sprite TerrainSprite;
	public Sprite TerrainSprite75;
	public Sprite TerrainSprite50;
	public Sprite TerrainSprite25;
	public Sprite TerrainSpriteScale1;
	public Sprite TerrainSpriteScale1_75;
	public Sprite TerrainSpriteScale1_50;
	public Sprite TerrainSpriteScale1_25;
    public bool Water;
    public bool Forest;
    public bool Mountains;
    public bool Desert;
    public bool Plane;
    
    public TerrainType()
    {
        
    }

    public Sprite GetSprite()
    {
		// Orthographic size maps linearly to LODScale: 1.5 gives 0 and 10 gives 1; size 6 gives
		// about 0.53, which selects the 50 variant.
		float LODScale = 0f;
        // The terrain must be a child of a Province.
        Province Parent = transform.parent.GetComponent<Province>();
        // The preview camera's zoom is used whenever its GameObject is active.
        if (!PreviewCamera.Instance.gameObject.activeSelf)
            LODScale = (MainCamera.CameraInstance.orthographicSize - 1.5f) / 8.5f;
        else
            LODScale = (PreviewCamera.CameraInstance.orthographicSize - 1.5f) / 8.5f;
        // Zooming out picks lower-numbered variants; provinces with ScaleLevel 1 use the Scale1
        // set.
        if (LODScale >= 0.75f)
		{
			if (Parent.ScaleLevel == 1)
				return TerrainSpriteScale1_25;
			else
            	return TerrainSprite25;
		}
        else if(LODScale >= 0.5f)
		{
			if (Parent.ScaleLevel == 1)
				return TerrainSpriteScale1_50;
			else
            	return TerrainSprite50;
		}
        else if(LODScale >= 0.25f)
		{
			if (Parent.ScaleLevel == 1)
				return TerrainSpriteScale1_75;
			else
            	return TerrainSprite75;
		}
        else
		{
			if (Parent.ScaleLevel == 1)
				return TerrainSpriteScale1;
			else
            	return TerrainSprite;
		}
    }
}
