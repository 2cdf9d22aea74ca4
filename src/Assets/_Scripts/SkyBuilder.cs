/*
 * Tiles sky sprites over the box collider's bounds at Start. The rows go from city sky to normal
 * sky to space, moving up. Each row is one horizontal strip. At each change of band, a plain strip
 * of the lower level sits under a strip of the new level with the transition material, so the two
 * blend.
 */
using UnityEngine;

public class SkyBuilder : MonoBehaviour 
{
    public Sprite citySkySprite;
    public Sprite normalSkySprite;
    public Sprite spaceSprite;
    
    public BoxCollider boxCollider;
    public Material transitionMaterial;
    public Material normalMaterial;
    
    void Start() 
    {
        float totalHeight = boxCollider.bounds.extents.y * 2;
        float spriteHeight = citySkySprite.bounds.extents.y * 2;
        
        // The +1 covers any leftover part of a sprite. For example, a height of 25 with 10-unit
        // sprites gives 3 rows.
        int rows = (int)(totalHeight / spriteHeight) + 1;
        
        for (int i = 0; i < rows; i++)
        {
            // Each sprite is centred half a sprite above its row's bottom edge.
            float y = boxCollider.bounds.min.y + (i * spriteHeight) + spriteHeight / 2;
            
            int level = 0;
            
            // Rows 0 to 2 are level 0, rows 3 and 4 are level 1, and row 5 and above are level 2.
            if (i > 2)
                level = 1;
                
            if (i > 4)
                level = 2;
                
            bool transition = (i == 3) || (i == 5);
            
            if (transition)
            {
                // The lower level is laid first behind the transition strip. Both share the same
                // y, so the fade shows it through.
                CreateStrip(y, level - 1, false);
            }
            
            CreateStrip(y, level, transition);
        }
    }
    
    void CreateStrip(float y, int level, bool transition)
    {
        float totalWidth = boxCollider.bounds.extents.x * 2;
        // Widths use the city sprite for every level, so all three sprites are taken to share its
        // size.
        float spriteWidth = citySkySprite.bounds.extents.x * 2;
        
        int numSprites = (int)(totalWidth / spriteWidth) + 1;
        
        for (int i = 0; i < numSprites; i++)
        {
            GameObject skySprite = CreateSprite(level, transition);
            
            float x = boxCollider.bounds.min.x + (i * spriteWidth) + spriteWidth / 2;
            
            skySprite.transform.position = new Vector3(x, y, 0);
        }
    }
    
    GameObject CreateSprite(int level, bool transition)
    {
        Sprite sprite = null;
        
        if (level == 0)
            sprite = citySkySprite;
        if (level == 1)
            sprite = normalSkySprite;
        if (level == 2)
            sprite = spaceSprite;
        
        GameObject go = new GameObject();
        go.layer = LayerMask.NameToLayer("Sky");
        go.transform.parent = transform;
        
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = sprite;
        
        // Higher levels sort above lower ones, from -60 for the city sky to -58 for space. This
        // puts a transition strip in front of the strip beneath it.
        renderer.sortingOrder = -60 + level;
        
        // transitions layers appear fading across the sprite, we need 
        // to add a transition material to use for these
        if (transition)
        {
            renderer.material = transitionMaterial;
        }
        else
        {
            renderer.material = normalMaterial;    
        }
        
        return go;
    }
}
