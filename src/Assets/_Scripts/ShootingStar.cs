/*
 * Collects a shooting star when the avatar touches its trigger. It spawns three collected effects
 * behind the star, and gives coins, mission progress and a sound. It reads its direction from the
 * ConstantTranslation two levels up the hierarchy and destroys that ancestor, which removes the
 * whole star.
 */
using UnityEngine;

public class ShootingStar : MonoBehaviour 
{
    public GameObject collectedPrefab;
    
	void OnTriggerEnter(Collider collider) 
    {
        if (collider.name == "Avatar")
        {
            Vector3 direction = transform.parent.parent.GetComponent<ConstantTranslation>().direction;
            // The y flip lets the effects trail back along the star's path, with the vertical
            // offset tripled.
            direction.y *= -3.0f;   
            
            // spawn in three star thingies
            for (int i = 0; i < 3; i++)
            {
                GameObject clone = Instantiate(collectedPrefab);
                clone.transform.parent = transform.parent.parent.parent;
                // The effects sit 0, 20 and 40 direction lengths back from the star; they are
                // parented three levels up, so destroying the star leaves them alive.
                clone.transform.position = transform.position - direction * i * 20.0f;
            }
                  
            
            // Example: a multiplier of 2 gives 40 coins, which go to both the total and this run's
            // count.
            int coins = 20 * GameData.instance.coinMultiplier;
            
            GameplayUI.instance.CreateCoinPopupAtWorldPosition(coins, transform.position);
            
            Destroy(transform.parent.parent.gameObject);
            GameData.instance.coins += coins;
            GameData.instance.coinsThisRun += coins;
            
            DailyMissionRegistry.instance.RegisterProgress("ShootingStars", 1);
            DailyMissionRegistry.instance.RegisterProgress("CollectCoins", coins);
            
            SoundManager.instance.PlayEffect("ShootingStar", false);
        }
	}
}
