/*
 * When a collider named "Avatar" touches the coin, it spawns the collected effect in its place,
 * returns the coin to its pool, and adds coinMultiplier coins to the totals and to mission
 * progress.
 */
using UnityEngine;
using PathologicalGames;

public class Coin : MonoBehaviour {

    #region Inspector
        public GameObject collectedPrefab;
    #endregion

    void OnTriggerEnter(Collider collider) {
        if (collider.name == "Avatar") {
            var collected = Instantiate(collectedPrefab);

            collected.transform.parent = transform.parent;
            collected.transform.position = transform.position;

            GetComponent<PoolableObject>().ReturnToPool();

            // With a multiplier of 2, each pickup adds 2.
            int value = 1 * GameData.instance.coinMultiplier;
            GameData.instance.coins += value;
            GameData.instance.coinsThisRun += value;

            DailyMissionRegistry.instance.RegisterProgress("CollectCoins", value);
            SoundManager.instance.PlayEffect("RetroCoinCollect");
        }
    }
}
