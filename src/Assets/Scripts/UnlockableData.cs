/*
 * Holds the inspector list of unlockable characters and launchers and answers lookups by
 * identifier, rarity, type or sprite by scanning the array in order. The last instance to run
 * Awake becomes the static instance; IAPManager, for one, builds its product ids from these items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnlockableData : MonoBehaviour
{
	public enum UnlockableItemType
	{
		None,
		Character,
		Launcher
	}

	/// <summary>
	/// Serializable, so Unity saves and edits the entries in the items array.
	/// </summary>
	[Serializable]
	public class UnlockableItem
	{
		public int identifier;
		public UnlockableItemType type;
		public int rarity;
		public string nameKey;
		public Sprite sprite;
		public Sprite[] associatedSprites;
		public string[] associatedSFX;
		public string specialUnlockLink;
		public string specialUnlockGameName;
		public string specialUnlockCreator;

		public string LocalizedName()
		{
			// Falls back to nameKey itself when it has no translation.
			return EMLocalizedText.Get(nameKey);
		}
	}

	public UnlockableItem[] items;

	static UnlockableData mInstance;

	public static UnlockableData instance
	{
		get { return mInstance; }
	}

	void Awake()
	{
		// There is no duplicate check; a later instance replaces the earlier one.
		mInstance = this;
	}

	public Sprite CharacterWithIdentifier(int identifier)
	{
		UnlockableItem item = FindUnlockableItem(identifier, UnlockableItemType.Character);
		// Null when no character has that identifier.
		return item != null ? item.sprite : null;
	}

	public Sprite LauncherWithIdentifier(int identifier)
	{
		UnlockableItem item = FindUnlockableItem(identifier, UnlockableItemType.Launcher);
		return item != null ? item.sprite : null;
	}

	public UnlockableItem FindUnlockableItem(int identifier, UnlockableItemType type)
	{
		for (int i = 0; i < items.Length; i++)
		{
			// The first match in array order wins. With type None, if character 2 and launcher 2
			// both exist, whichever is listed first is returned.
			if (items[i].identifier == identifier && (type == UnlockableItemType.None || items[i].type == type))
			{
				return items[i];
			}
		}

		return null;
	}

	// rarity -1: every rarity; type None: every type
	public List<UnlockableItem> UnlockablesWithRarity(int rarity, UnlockableItemType type)
	{
		// Returns a new list on each call, empty when nothing matches; (-1, Character) gives every
		// character.
		List<UnlockableItem> result = new List<UnlockableItem>();
		for (int i = 0; i < items.Length; i++)
		{
			if ((rarity == -1 || items[i].rarity == rarity) && (type == UnlockableItemType.None || items[i].type == type))
			{
				result.Add(items[i]);
			}
		}

		return result;
	}

	public int IdentifierForUnlockable(Sprite sprite)
	{
		return IdentifierForSprite(sprite, UnlockableItemType.None);
	}

	public int IdentifierForCharacter(Sprite sprite)
	{
		return IdentifierForSprite(sprite, UnlockableItemType.Character);
	}

	public int IdentifierForLauncher(Sprite sprite)
	{
		return IdentifierForSprite(sprite, UnlockableItemType.Launcher);
	}

	int IdentifierForSprite(Sprite sprite, UnlockableItemType type)
	{
		if (sprite == null)
		{
			// -1 for a null sprite and for no match alike.
			return -1;
		}

		for (int i = 0; i < items.Length; i++)
		{
			// Compares sprite references, not names or images.
			if (items[i].sprite == sprite && (type == UnlockableItemType.None || items[i].type == type))
			{
				return items[i].identifier;
			}
		}

		return -1;
	}
}
