/*
 * UnlockableSaveData holds just the ID and the three progress flags. Unlockable carries those same
 * fields plus runtime-only data: description, challenge and reward types, materials and resource
 * ID. GetCurrentValue reads progress for a challenge type from ChallengeManager counters,
 * PlayerPrefs or the managers. GetMaterial and GetPrefab pick assets by reward type, with prefabs
 * loaded from Resources folders named for that type.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UnlockableSaveData
{
	public string ID; 

	public bool isUnlocked;
	public bool hasPopupSeen;
	public bool hasNotifySeen;
}

/// <summary>
/// Only ID, targetValue and the three flags lack NonSerialized, so they are the only fields that
/// take part in serialization.
/// </summary>
public class Unlockable
{
	public enum Reward
	{
		Ball,
		Road,
		Glass,
		Null
	}

	/// <summary>
	/// GetChallenge casts raw ints onto this order, so reordering members changes what a stored int
	/// means. Null, for example, is 9, and LevelsTotal is 10.
	/// </summary>
	public enum Challenge
	{
		GamesTotal,
		PointsTotal,
		PointsInRound,
		RevivesTotal,
		SmashGatesTotal,
		SkipsTotal,
		SkipsInRound,
		DistanceRolledTotal,
		LoginStreak,
		Null,
		LevelsTotal,
		ScoreExactly,
		GrindTotal,
		Currency,
		Premium
	}

	//Data needed for ball progression and challenges
	public string ID; //Challenge and levels
	[System.NonSerialized]
	public string description;
	public int targetValue;

	public bool isUnlocked;
	public bool hasPopupSeen;
	public bool hasNotifySeen;
	[System.NonSerialized]
	public bool isPremium;
	[System.NonSerialized]
	public Challenge type;
	[System.NonSerialized]
	public Reward rewardType;
	[System.NonSerialized]
	public Sprite unlockImage;
	[System.NonSerialized]
	public string resourceID;

	//Data needed for reward unlocking only
	[System.NonSerialized]
	public Material ballMaterial;
	[System.NonSerialized]
	public Material splineMaterial;
	[System.NonSerialized]
	public Material glassMaterial; 

	/// <summary>
	/// Leaves description empty and skips the localization lookup.
	/// </summary>
	public Unlockable(string ID, int targetValue, Challenge type, Reward rewardType,
		bool isUnlocked = false, bool hasPopupSeen = false, bool hasNotifySeen = false, bool isPremium = false, string resourceID = "")
	{
		this.ID = ID;
		this.description = string.Empty; //Auto assigned no description needed for premium
		this.targetValue = targetValue;
		this.type = type;
		this.rewardType = rewardType;

		this.isUnlocked = isUnlocked;
		this.hasPopupSeen = hasPopupSeen;
		this.hasNotifySeen = hasNotifySeen;

		this.isPremium = isPremium;

		// An empty resourceID falls back to ID, so an unlockable with ID "A" and no resourceID
		// loads assets named "A".
		if(resourceID == string.Empty)
		{
			this.resourceID = ID;
		} else
		{
			this.resourceID = resourceID;
		}
	}

	/// <summary>
	/// Same setup as the other constructor, except that the description is looked up through
	/// LocalizationManager and filled in.
	/// </summary>
	public Unlockable(string ID, string description, int targetValue, Challenge type, Reward rewardType,
		bool isUnlocked = false, bool hasPopupSeen = false, bool hasNotifySeen = false, bool isPremium = false, string resourceID = "")
	{
		this.ID = ID;
		this.targetValue = targetValue;
		this.type = type;
		this.rewardType = rewardType;

		this.isUnlocked = isUnlocked;
		this.hasPopupSeen = hasPopupSeen;
		this.hasNotifySeen = hasNotifySeen;

		this.isPremium = isPremium;

		//Get translated
		this.description = GetTranslatedDescription(description, targetValue);

		if (resourceID == string.Empty)
		{
			this.resourceID = ID;
		}
		else
		{
			this.resourceID = resourceID;
		}
	}

	/// <summary>
	/// An empty ID returns an empty string without touching LocalizationManager. Otherwise every
	/// capital X in the localized text becomes the value, so "Play X games" with 10 gives "Play 10
	/// games".
	/// </summary>
	private string GetTranslatedDescription(string descriptionID, int replaceValue)
	{
		if(descriptionID == string.Empty)
		{
			return string.Empty;
		}

		//Get description
		string desc = LocalizationManager.instance.GetLocalizedValue(descriptionID);

		//Replace variables
		string final = desc.Replace("X", replaceValue.ToString());

		return final;
	}

	/// <summary>
	/// Returns the current progress value for this challenge type
	/// </summary>
	public int GetCurrentValue()
	{
		// Types with no branch here (LoginStreak, Null, ScoreExactly and Premium) return 0.
		if (type == Challenge.GamesTotal)
		{
			return ChallengeManager.GamesPlayedTotal;
		}
		else if (type == Challenge.PointsTotal)
		{
			return ChallengeManager.PointsScoredTotal;
		}
		else if (type == Challenge.PointsInRound)
		{
			// Reads the stored best score, which is 0 if none was saved.
			return PlayerPrefs.GetInt("best");
		}
		else if (type == Challenge.RevivesTotal)
		{
			return ChallengeManager.RevivesUsedTotal;
		}
		else if (type == Challenge.SmashGatesTotal)
		{
			return ChallengeManager.GlassSmashedTotal;
		}
		else if (type == Challenge.SkipsTotal)
		{
			return ChallengeManager.SkipsTotal;
		}
		else if (type == Challenge.SkipsInRound)
		{
			return ChallengeManager.SkipsThisRound;
		}
		else if (type == Challenge.DistanceRolledTotal)
		{
			return ChallengeManager.DistanceRolledTotal;
		}
		else if(type == Challenge.LevelsTotal)
		{
			return LevelManager.instance.GetNumberCompleted();
		}
		else if(type == Challenge.GrindTotal)
		{
			return ChallengeManager.GrindTotal;
		}
		else if(type == Challenge.Currency)
		{
			return GameManager.Currency;
		}

		return 0;
	}

	public Material GetMaterial()
	{
		if(rewardType == Reward.Ball)
		{
			return ballMaterial;
		} else if(rewardType == Reward.Road)
		{
			return splineMaterial;
		} else if(rewardType == Reward.Glass)
		{
			return glassMaterial;
		}
		// Reward.Null, or any value outside the named rewards, gets ChallengeManager's null
		// material.
		return ChallengeManager.GetNullMaterial();
	}

	public GameObject GetPrefab()
	{
		Debug.Log(resourceID);
		
		
		// Among ball rewards, only a Premium challenge loads its own prefab; for example, a
		// resourceID of "Gold" loads "Balls/Gold". Every other ball shares DefaultBallPrefab.
		if(rewardType == Reward.Ball)
		{
			if (type == Challenge.Premium) 
			{
				return Resources.Load<GameObject> ("Balls/" + resourceID);

			} else 
			{ 
				return Resources.Load<GameObject> ("Balls/" + "DefaultBallPrefab");
			}
		} else if(rewardType == Reward.Road)
		{
			return Resources.Load<GameObject>("Roads/" + resourceID);
		}
		// Every reward that is neither Ball nor Road, Null included, is loaded from the Glass
		// folder.
		return Resources.Load<GameObject>("Glass/" + resourceID);
	}

	/// <summary>
	/// The cast does no range check, so an int past the last member gives an unnamed Challenge
	/// value.
	/// </summary>
	public static Challenge GetChallenge(int i)
	{
		Challenge c = (Challenge)i;
		return c;
	}

	public static Reward GetReward(int i)
	{
		Reward r = (Reward)i;
		return r;
	}
}
