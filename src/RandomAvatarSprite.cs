/*
 * On start, shows the sprite of a randomly chosen character unlockable on this object's
 * SpriteRenderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomAvatarSprite : MonoBehaviour
{
	void Start()
	{
		List<UnlockableData.UnlockableItem> unlockables = UnlockableData.instance.UnlockablesWithRarity
		(
			-1,
			UnlockableData.UnlockableItemType.Character
		);

		// The int overload of Random.Range excludes its upper bound, so the index is valid.
		UnlockableData.UnlockableItem item = unlockables[UnityEngine.Random.Range(0, unlockables.Count)];
		GetComponent<SpriteRenderer>().sprite = item.sprite;
	}
}
