/*
 * Swaps the sprites of the explosion's child renderers to one alternate set.
 */
using UnityEngine;

public class SimpleExplosion : MonoBehaviour 
{
    public Sprite[] alternateSprites;
    
    public void UseAlternate(int index)
    {
        // Sets are three sprites wide, so index 2 reads from element 6 onward, one element per
        // child.
        index *= 3;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = alternateSprites[index + i];
        }
    }
}
