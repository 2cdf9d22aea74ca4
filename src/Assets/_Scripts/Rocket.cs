/*
 * Drives a fired rocket: the sprite grows from nothing to full size after the rocket is enabled,
 * and the rocket explodes on hitting anything except a few named enemy colliders. A static routine
 * spawns the explosion and chooses its look and sound, and other scripts can call it too. Hits on
 * the sandworm's colliders are ignored here, because Sandworm's own collision handler calls that
 * routine with a sandworm reason. The routine takes a child of the rocket, climbs to the rocket
 * root, picks an explosion variant from the rocket sprite's name, and picks a sound from the
 * reason and the chosen launcher.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
    /// <summary>
    /// Steers PlayRocketLauncherExplosion: Generic and SandwormHit can pick an alternate blast,
    /// EnemyDestroyed plays a kill sound, and InvulnerableSandwormHit shrinks the blast to a
    /// quarter.
    /// </summary>
    public enum RocketExplosionReason
    {
        Generic,
        EnemyDestroyed,
        SandwormHit,
        InvulnerableSandwormHit
    }
    
	public GameObject explosionPrefab;
	public SpriteRenderer	sprite;

    /// <summary>
    /// Setting the scale to zero on every enable restarts the grow-in in Update, and zeroing the
    /// velocity stops the rocket from keeping speed from before it was disabled.
    /// </summary>
    void OnEnable()
    {
        sprite.transform.localScale = Vector3.zero;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
	
	// Update is called once per frame
	void Update () 
    {	
        float scale = sprite.transform.localScale.x;
        
        // Once the sprite is near full size the grow-in is finished, so later frames return at
        // once.
        if (scale > 0.99f)
            return;
            
        // At 6.67 per second the sprite reaches full scale in about 0.15 s; at 60 fps each frame
        // adds about 0.111, and Min stops the last step from overshooting 1.
        scale += Time.deltaTime * 6.66666666666f;
        scale = Mathf.Min(scale, 1.0f);
        
        sprite.transform.localScale = Vector3.one * scale;
	}
    
    void OnDestroy()
    {
        Go.killAllTweensWithTarget(sprite.transform);
    }
    
    void OnCollisionEnter(Collision collision) 
    {
        string colliderName = collision.collider.name;
        
        // These objects handle rocket hits themselves. Sandworm's body capsules are named Body,
        // and its handler plays the sandworm explosion, so exploding here as well would spawn a
        // second blast.
        if (colliderName == "BeamCannon" || colliderName == "Chaser" || colliderName == "Sandworm" || colliderName == "Head" || colliderName == "Body")
        {
            return;
        }

        // Child 1 is passed because PlayRocketLauncherExplosion expects a child of the rocket and
        // replaces it with its parent.
        PlayRocketLauncherExplosion(transform.GetChild(1).gameObject, RocketExplosionReason.Generic);
    }


    static void PlayExplosionSFX()
    {
        UnlockableData.UnlockableItem item =
            UnlockableData.instance.FindUnlockableItem(GameData.instance.chosenLauncher, UnlockableData.UnlockableItemType.Launcher);
 
        // A launcher whose unlock entry has fewer than two sounds falls back to the generic bomb
        // effect.
        if (item.associatedSFX.Length < 2)
        {
            // legacy launchers without unlock data
            SoundManager.instance.PlayEffect("Bomb", false);
        }
        else
        {
            // alt sfx is at index 1
            SoundManager.instance.PlayEffect(item.associatedSFX[1]);
        }
    }

    /// <summary>
    /// Precondition: the argument must be a direct child of the object that carries the Rocket
    /// component, since the first step swaps it for its parent.
    /// </summary>
    public static void PlayRocketLauncherExplosion(GameObject rocket, RocketExplosionReason reason)
    {
        rocket = rocket.transform.parent.gameObject;
       
		Rocket rocketComp = rocket.GetComponent<Rocket>();
		
		GameObject prefab = rocketComp.explosionPrefab;

		GameObject explosion = GameObject.Instantiate(prefab);
		explosion.transform.position = rocket.transform.position;

		// The first SpriteRenderer in the rocket hierarchy names the rocket type, and that name
		// chooses the explosion variant below.
		string rocketSpriteName = rocket.GetComponentInChildren<SpriteRenderer>().sprite.name;
		
        // SandwormHit still gets the alternate explosion look but skips the launcher sound,
        // because Sandworm plays its own hit sound when it is visible.
        if (reason == RocketExplosionReason.Generic || reason == RocketExplosionReason.SandwormHit)
        {
            if (rocketSpriteName.Contains("rocket_2") || rocketSpriteName.Contains("rocket_4") || rocketSpriteName.Contains("rocket_7") ||
                rocketSpriteName.Contains("rocket_11"))
            {
                explosion.GetComponent<SimpleExplosion>().UseAlternate(1);

                if (reason != RocketExplosionReason.SandwormHit)
                {
                    PlayExplosionSFX();
                }
            }
            else if (rocketSpriteName.Contains("rocket_9") || rocketSpriteName.Contains("rocket_6"))
            {
                explosion.GetComponent<SimpleExplosion>().UseAlternate(2);
                
                if (reason != RocketExplosionReason.SandwormHit)
                {
                    PlayExplosionSFX();
                }
            }
            else
            {
                // standard explosion
                if (reason != RocketExplosionReason.SandwormHit)
                {
                    PlayExplosionSFX();
                }
            }
        }
        else if (reason == RocketExplosionReason.EnemyDestroyed)
        {
            SoundManager.instance.PlayEffect("DestroyedEnemy", false);
        }
        else if (reason == RocketExplosionReason.InvulnerableSandwormHit)
        {
            // A rocket stopped by a charging worm gives only a quarter-size blast.
            explosion.transform.localScale *= 0.25f;
            SoundManager.instance.PlayEffect("InvulnerableSandwormHit", false);
        }
	}
}
