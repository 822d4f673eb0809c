/*
 * Keeps the game's skin-unlock challenges, and the player stats that drive them, as static state
 * behind one persistent MonoBehaviour. Start reads the running totals and the selected ball, road
 * and glass from PlayerPrefs, builds every challenge, and restores each challenge's saved flags
 * from its own binary file in the persistent data folder. It then sorts the challenges into lists
 * by challenge type and by reward type. During play, Skipped, Revived, GlassHit, RollDistance and
 * GrindDistance raise counters; BeginRound zeroes the per-round ones, and EndRound or EndLevel
 * compare the counters with each challenge's target, write the totals back and save every newly
 * unlocked challenge. The static getters answer menu queries by ID and fall back to a placeholder
 * unlockable or to the inspector's default materials.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

public class ChallengeManager : MonoBehaviour {
	/// <summary>
	/// Inspector-assigned materials. defaultBall, defaultRoad and defaultGlass are returned by the
	/// GetCurrent methods when the selected skin has no usable material, and nullMaterial is handed
	/// out by GetNullMaterial.
	/// </summary>
	public Material nullMaterial;
	public Material defaultBall;
	public Material defaultRoad;
	public Material defaultGlass;

	//Singleton instance
	static ChallengeManager instance;
	
	//Cumulative stats
	public static int GamesPlayedTotal {get; private set;}
	/// <summary>
	/// Each PPID constant is the PlayerPrefs key under which the matching total is read in Start
	/// and written in SaveCumulativePlayerPrefs. Changing a key string makes existing players'
	/// totals read back as 0.
	/// </summary>
	private const string GamesPlayedTotalPPID = "GamesPlayedTotal";

	public static int PointsScoredTotal {get; private set;}
	private const string PointsScoredTotalPPID = "PointsScoredTotal";

	public static int RevivesUsedTotal {get; private set;}
	private const string RevivesUsedTotalPPID = "RevivesUsedTotal";
	
	public static int GlassSmashedTotal {get; private set;}
	private const string GlassSmashedTotalPPID = "GlassSmashedTotal";
	
	public static int SkipsTotal {get; private set;}
	private const string SkipsTotalPPID = "SkipsTotal";
	
	public static int DistanceRolledTotal {get; private set;}
	private const string DistanceRolledTotalPPID = "DistanceRolledTotal";
	
	/// <summary>
	/// Highest number of skips in one round. It is raised at EndRound and used by CheckShouldUnlock
	/// for SkipsInRound challenges during loading.
	/// </summary>
	public static int SkipsBest {get; private set;}
	private const string SkipsBestPPID = "SkipsBest";

	/// <summary>
	/// Stored under the "firstlogin" key as the text form of DateTime.ToBinary and parsed back by
	/// the LoginStreak check. SaveCumulativePlayerPrefs does not write it.
	/// </summary>
	public static string FirstLogin {get; private set;}

	public static int GrindTotal {get; private set;}
	private const string GrindTotalPPID = "GrindTotal";

	//Round Stats
	public static float DistanceRolledThisRound {get; private set;}
	
	/// <summary>
	/// Per-round counters live only in memory: BeginRound zeroes them and EndRound folds them into
	/// the totals. Points keeps the last round's score after EndRound, and the ScoreExactly check
	/// compares against it.
	/// </summary>
	public static int SkipsThisRound {get; private set;}

	public static int Points {get; private set;}
	
	public static float GrindThisRound {get; private set;}
	
	//Current Skins
	public static string SelectedBall {get; private set;}
	private const string SelectedBallPPID = "SelectedBall";

	public static string SelectedRoad {get; private set;}
	private const string SelectedRoadPPID = "SelectedRoad";

	public static string SelectedGlass {get; private set;}
	private const string SelectedGlassPPID = "SelectedGlass";

	/// <summary>
	/// Master list of every challenge, rebuilt in Start. Its first entry is always the placeholder,
	/// so it is never empty once Start has run.
	/// </summary>
	private static List<Unlockable> unlocks = new List<Unlockable>();
	/// <summary>
	/// Placeholder with Challenge.Null and Reward.Null that FindByID returns for any unknown ID;
	/// callers detect a miss by its Null type. It stays unassigned until Start runs.
	/// </summary>
	static Unlockable emptyUnlock;

	//Lists of unlocks by type
	static List<Unlockable> gameTotalList;
	/// <summary>
	/// The per-type lists hold the same Unlockable objects as unlocks, so a flag change made
	/// through one is seen through the others. Currency and LoginStreak challenges are placed in
	/// none of these lists.
	/// </summary>
	static List<Unlockable> pointTotalList;
	static List<Unlockable> pointsInRoundList;
	static List<Unlockable> revivesList;
	static List<Unlockable> smashGateList;
	static List<Unlockable> skipsTotalList;
	static List<Unlockable> skipsInRoundList;
	static List<Unlockable> distanceRolledList;
	static List<Unlockable> grindTotalList;
	static List<Unlockable> scoreExactlyList;
	static List<Unlockable> levelsTotalList;
	static List<Unlockable> premiumList;

	//Lists of unlocks by reward type
	static List<Unlockable> ballUnlockables;
	/// <summary>
	/// Reward lists used by the skin getters and percentages. The placeholder has Reward.Null and
	/// is in none of them.
	/// </summary>
	static List<Unlockable> roadUnlockables;
	static List<Unlockable> glassUnlockables;

	static string version = "1.1";
	/// <summary>
	/// Pieces of the save path joined by GetFullFilePath.
	/// </summary>
	const string idFilePath = @"/";
	const string idFilePathEnd = ".gd";

	/// <summary>
	/// Set at the end of Start. Until then the sorted lists do not exist, so price updates are
	/// deferred through the flag below.
	/// </summary>
	static bool setupDone = false;
	/// <summary>
	/// Set when prices arrive before Start has finished. Start checks it and applies the prices
	/// once premiumList is built.
	/// </summary>
	static bool shouldAddLocalizedPricesToPremiumChallenges = false;

	//Only allows the unlock save data type when reading save files
	sealed class UnlockableSaveDataBinder : System.Runtime.Serialization.SerializationBinder {
		/// <summary>
		/// Returns UnlockableSaveData only when the serialized type name equals its full name, and
		/// throws for any other name. The throw makes Deserialize in LoadUnlock fail and fall into
		/// its error path.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName) {
			if (typeName == typeof(UnlockableSaveData).FullName) {
				return typeof(UnlockableSaveData);
			}

			throw new System.Runtime.Serialization.SerializationException("Unexpected type in unlock save data: " + typeName);
		}
	}

	/// <summary>
	/// For example, an ID of play_2_games gives persistentDataPath followed by "/play_2_games.gd",
	/// so there is one file per challenge.
	/// </summary>
	static string GetFullFilePath(string ID) {
		string filePath = Application.persistentDataPath + idFilePath + ID + idFilePathEnd;

		return filePath;
	}

	//Writes an unlock to disk
	static void SaveUnlock(string ID) {
		// Only the ID and the three flags of the in-memory challenge go into the save record.
		// Targets, descriptions and materials always come from CreateChallenges.
		Unlockable unlockInstance = FindByID(ID);

		UnlockableSaveData data = new UnlockableSaveData();
		data.ID = unlockInstance.ID;
		data.isUnlocked = unlockInstance.isUnlocked;
		data.hasNotifySeen = unlockInstance.hasNotifySeen;
		data.hasPopupSeen = unlockInstance.hasPopupSeen;

		try {
			// File.Create replaces any earlier file for this ID. Serialization errors are logged,
			// while any other exception, such as a failed create, is swallowed by the outer empty
			// catch, so a failed save never reaches the caller. The stream is closed in finally
			// either way.
			FileStream file = File.Create(GetFullFilePath(ID));
			BinaryFormatter bf = new BinaryFormatter();

			try {
				bf.Serialize(file, data);

				Debug.Log("Saved unlock ID:" + ID + " successfully");
			}
			catch (System.Runtime.Serialization.SerializationException e) {
				Debug.Log("ERROR! Saving unlock with ID: " + ID + " failed!");
				Debug.Log(e.Message);
			}
			finally {
				file.Close();
			}
		}
		catch {}
	}

	/// <summary>
	/// Writes all eight running totals to PlayerPrefs. It is called only from EndRound, so counts
	/// raised during a round that never reaches EndRound are not persisted.
	/// </summary>
	static void SaveCumulativePlayerPrefs() {
		PlayerPrefs.SetInt(GamesPlayedTotalPPID, GamesPlayedTotal);
		PlayerPrefs.SetInt(PointsScoredTotalPPID, PointsScoredTotal);
		PlayerPrefs.SetInt(RevivesUsedTotalPPID, RevivesUsedTotal);
		PlayerPrefs.SetInt(GlassSmashedTotalPPID, GlassSmashedTotal);
		PlayerPrefs.SetInt(SkipsTotalPPID, SkipsTotal);
		PlayerPrefs.SetInt(DistanceRolledTotalPPID, DistanceRolledTotal);
		PlayerPrefs.SetInt(SkipsBestPPID, SkipsBest);
		PlayerPrefs.SetInt(GrindTotalPPID, GrindTotal);
	}

	/// <summary>
	/// A saved file overrides the flags set in CreateChallenges. When no file exists, the challenge
	/// is unlocked if the loaded totals already meet its target. Afterwards the material for its
	/// reward type and its shop image are loaded from Resources using resourceID.
	/// </summary>
	static void LoadUnlock(Unlockable u) {
		//Load save data and apply
		if (File.Exists(GetFullFilePath(u.ID))) {
			// The empty outer catch drops errors from opening the file. The challenge then keeps
			// its created flags, but its resources are still loaded below.
			try {
				FileStream file = File.Open(GetFullFilePath(u.ID), FileMode.Open);
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new UnlockableSaveDataBinder();

				try {
					UnlockableSaveData data = (UnlockableSaveData)bf.Deserialize(file);

					u.isUnlocked = data.isUnlocked;
					u.hasPopupSeen = data.hasPopupSeen;
					u.hasNotifySeen = data.hasNotifySeen;
				}
				catch (Exception e) {
					// If the file cannot be read, the state is re-derived from the current totals.
					// A met target unlocks the challenge with both seen flags true, so no popup or
					// notification follows. The repaired state is not written back here.
					Debug.Log("ERROR! Loading unlock with ID: " + u.ID + " failed!");
					Debug.Log(e.Message);

					//Check if should unlock in case of corrupt save
					if (CheckShouldUnlock(u) && !u.isUnlocked) {
						u.hasNotifySeen = true;
						u.hasPopupSeen = true;
						u.isUnlocked = true;
					}
				}
				finally {
					file.Close();
				}
			}
			catch {}
		}
		else {
			//Check if should unlock
			if (CheckShouldUnlock(u) && !u.isUnlocked) {
				// A met target with no save file unlocks the challenge with both seen flags false.
				// GetUnlockShouldPopUp and GetUnlockShouldNotify then report it until
				// SetUnlockPopupSeen or SetUnlockNotifySeen are called. Nothing is saved at this
				// point.
				u.hasNotifySeen = false;
				u.hasPopupSeen = false;
				u.isUnlocked = true;
			}
		}

		//Apply resource
		if (u.rewardType == Unlockable.Reward.Ball) {
			// Only the material field matching the reward type is filled. Reward.Null, as on the
			// placeholder, loads no material and logs nothing.
			u.ballMaterial = Resources.Load<Material>("Balls/" + u.resourceID);
			if (u.ballMaterial == null) {
				Debug.Log("MISSING! Didn't find BALL material for ID: " + u.ID);
			}
		}
		else if (u.rewardType == Unlockable.Reward.Road) {
			u.splineMaterial = Resources.Load<Material>("Roads/" + u.resourceID);
			if (u.splineMaterial == null) {
				Debug.Log("MISSING! Didn't find ROAD material for ID: " + u.ID);
			}
		}
		else if (u.rewardType == Unlockable.Reward.Glass) {
			u.glassMaterial = Resources.Load<Material>("Glass/" + u.resourceID);
			if (u.glassMaterial == null) {
				Debug.Log("MISSING! Didn't find GLASS material for ID: " + u.ID);
			}
		}
		else if (u.rewardType != Unlockable.Reward.Null) {
			Debug.Log("ERROR! Tried to load material resource for an unlockable with invalid type! Type: " + u.rewardType);
		}

		// Every challenge, the placeholder included, gets an image. A missing one is replaced with
		// the sprite at SkinsShopImages/Null.
		u.unlockImage = Resources.Load<Sprite>("SkinsShopImages/" + u.resourceID);
		if (u.unlockImage == null) {
			Debug.Log("MISSING! Skin shop image not found in Resources/SkinsShopImages/" + u.ID + " - loading null instead");
			u.unlockImage = Resources.Load<Sprite>("SkinsShopImages/Null");
		}
	}

	/// <summary>
	/// The first instance survives scene loads. A later one takes over instance and the earlier
	/// component is destroyed; because the state is static, the newcomer's Start rebuilds it from
	/// PlayerPrefs and the save files.
	/// </summary>
	void Awake() {
		//Singelton setup
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(instance);
			instance = this;
			Debug.Log("ERROR: A duplicate Challenge Manager was created while one was already active!");
		}
	}

	/// <summary>
	/// Builds the challenges with fixed IDs, description keys and targets, and the three default
	/// skins start unlocked and seen. ABTestManager flags choose the groups: currency skins only
	/// with TestingCurrency, level challenges only with TestingLevels, score and gate challenges
	/// only without TestingStagesModeNoEndless, and premium skins only without
	/// TestingNoPremiumSkins. Each ID is also a save-file name, so renaming one leaves its old file
	/// unread.
	/// </summary>
	void CreateChallenges() {
        print("create challenges");
		//Create all challenge objects here
		Unlockable u = new Unlockable("default_ball", string.Empty, 0, Unlockable.Challenge.GamesTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		u.isUnlocked = true;
		u.hasPopupSeen = true;
		u.hasNotifySeen = true;
		unlocks.Add(u);

		u = new Unlockable("default_road", string.Empty, 0, Unlockable.Challenge.GamesTotal, Unlockable.Reward.Road, false, false, false, false, string.Empty);
		u.isUnlocked = true;
		u.hasPopupSeen = true;
		u.hasNotifySeen = true;
		unlocks.Add(u);

		u = new Unlockable("default_glass", string.Empty, 0, Unlockable.Challenge.GamesTotal, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
		u.isUnlocked = true;
		u.hasPopupSeen = true;
		u.hasNotifySeen = true;
		unlocks.Add(u);

		//Currency skins
		if (ABTestManager.TestingCurrency) {
			// For currency challenges, targetValue is a coin price paid in
			// UnlockCurrencyChallenge. They are in no type list, so EndRound never unlocks them.
			u = new Unlockable("currency_ball_1", "unlock_coins", 50, Unlockable.Challenge.Currency, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
			
			u = new Unlockable("currency_ball_2", "unlock_coins", 200, Unlockable.Challenge.Currency, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
			
			u = new Unlockable("currency_ball_3", "unlock_coins", 400, Unlockable.Challenge.Currency, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
			
			u = new Unlockable("currency_ball_4", "unlock_coins", 800, Unlockable.Challenge.Currency, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
			
			u = new Unlockable("currency_ball_5", "unlock_coins", 1000, Unlockable.Challenge.Currency, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);

			u = new Unlockable("currency_road_1", "unlock_coins", 100, Unlockable.Challenge.Currency, Unlockable.Reward.Road, false, false, false, false, string.Empty);
			unlocks.Add(u);
			
			u = new Unlockable("currency_road_2", "unlock_coins", 400, Unlockable.Challenge.Currency, Unlockable.Reward.Road, false, false, false, false, string.Empty);
			unlocks.Add(u);

			u = new Unlockable("currency_glass_1", "unlock_coins", 100, Unlockable.Challenge.Currency, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
			unlocks.Add(u);
			
			u = new Unlockable("currency_glass_2", "unlock_coins", 400, Unlockable.Challenge.Currency, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		//Ball Unlocks
		u = new Unlockable("play_2_games", "play_x_games", 2, Unlockable.Challenge.GamesTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("revive_1_time_total", "revive_x_times", 1, Unlockable.Challenge.RevivesTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("skip_1_times_in_round", "skip_x_times_game", 1, Unlockable.Challenge.SkipsInRound, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("score_30_points_in_round", "score_x_game", 30, Unlockable.Challenge.PointsInRound, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		// With a target of 1, this unlocks once the calendar date is at least one day after
		// FirstLogin. It is checked only in LoadUnlock when its file is missing or unreadable, so
		// it unlocks on a launch on or after that day.
		u = new Unlockable("login_streak_1", "come_back_tomorrow", 1, Unlockable.Challenge.LoginStreak, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("roll_100_distance_total", "roll_x_distance", 100, Unlockable.Challenge.DistanceRolledTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("play_40_games", "play_x_games", 40, Unlockable.Challenge.GamesTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("play_125_games", "play_x_games", 125, Unlockable.Challenge.GamesTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("skip_75_time_total", "skip_x_times", 75, Unlockable.Challenge.SkipsTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("score_500_points_total", "score_x_points", 500, Unlockable.Challenge.PointsTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		u = new Unlockable("skip_150_time_total", "skip_x_times", 150, Unlockable.Challenge.SkipsTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("smash_2000_gates_total", "smash_x_gates", 2000, Unlockable.Challenge.SmashGatesTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		if (!ABTestManager.TestingStagesModeNoEndless) {
			// ScoreExactly needs the round's score to equal the target: a score of 21 unlocks
			// score_21, but 22 does not.
			u = new Unlockable("score_21", "score_x", 21, Unlockable.Challenge.ScoreExactly, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		u = new Unlockable("roll_2500_distance_total", "roll_x_distance", 2500, Unlockable.Challenge.DistanceRolledTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("grind_15_seconds", "grind_seconds", 15, Unlockable.Challenge.GrindTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
		unlocks.Add(u);
		
		if (ABTestManager.TestingLevels) {
			u = new Unlockable("complete_1_level", "complete_levels", 1, Unlockable.Challenge.LevelsTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);

			u = new Unlockable("complete_25_level", "complete_levels", 25, Unlockable.Challenge.LevelsTotal, Unlockable.Reward.Ball, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		//Road Unlocks
		u = new Unlockable("play_20_games", "play_x_games", 20, Unlockable.Challenge.GamesTotal, Unlockable.Reward.Road, false, false, false, false, string.Empty);
		unlocks.Add(u);

		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("score_100_points_total", "score_x_points", 100, Unlockable.Challenge.PointsTotal, Unlockable.Reward.Road, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		u = new Unlockable("skip_30_time_total", "skip_x_times", 30, Unlockable.Challenge.SkipsTotal, Unlockable.Reward.Road, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("roll_500_distance_total", "roll_x_distance", 500, Unlockable.Challenge.DistanceRolledTotal, Unlockable.Reward.Road, false, false, false, false, string.Empty);
		unlocks.Add(u);

		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("score_75_points_in_round", "score_x_game", 75, Unlockable.Challenge.PointsInRound, Unlockable.Reward.Road, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("smash_750_gates_total", "smash_x_gates", 750, Unlockable.Challenge.SmashGatesTotal, Unlockable.Reward.Road, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		u = new Unlockable("skip_250_time_total", "skip_x_times", 250, Unlockable.Challenge.SkipsTotal, Unlockable.Reward.Road, false, false, false, false, string.Empty);
		unlocks.Add(u);
		
		if (ABTestManager.TestingLevels) {
			u = new Unlockable("complete_5_levels", "complete_levels", 5, Unlockable.Challenge.LevelsTotal, Unlockable.Reward.Road, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		//Glass Unlocks
		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("score_10_points_in_round", "score_x_game", 10, Unlockable.Challenge.PointsInRound, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		u = new Unlockable("revive_12_time_total", "revive_x_times", 12, Unlockable.Challenge.RevivesTotal, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("skip_6_times_in_round", "skip_x_times_game", 6, Unlockable.Challenge.SkipsInRound, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
		unlocks.Add(u);

		u = new Unlockable("play_60_games", "play_x_games", 60, Unlockable.Challenge.GamesTotal, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
		unlocks.Add(u);

		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("smash_250_gates_total", "smash_x_gates", 250, Unlockable.Challenge.SmashGatesTotal, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		u = new Unlockable("roll_1000_distance_total", "roll_x_distance", 1000, Unlockable.Challenge.DistanceRolledTotal, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
		unlocks.Add(u);

		if (!ABTestManager.TestingStagesModeNoEndless) {
			u = new Unlockable("score_42", "score_x", 42, Unlockable.Challenge.ScoreExactly, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		if (ABTestManager.TestingLevels) {
			u = new Unlockable("complete_15_levels", "complete_levels", 15, Unlockable.Challenge.LevelsTotal, Unlockable.Reward.Glass, false, false, false, false, string.Empty);
			unlocks.Add(u);
		}

		//Premium
		if (!ABTestManager.TestingNoPremiumSkins) {
			//Unity IAP objects
			u = new Unlockable("twistyroad.spiky", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Ball, false, false, false, true, "spiky");
			unlocks.Add(u);
			
			u = new Unlockable("twistyroad.starryball", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Ball, false, false, false, true, "StarryBall");
			unlocks.Add(u);
			
			u = new Unlockable("twistyroad.gemball", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Ball, false, false, false, true, "gem_ball");
			unlocks.Add(u);
			
			u = new Unlockable("twistyroad.lavaroad", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Road, false, false, false, true, "lava_road");
			unlocks.Add(u);
			
			u = new Unlockable("twistyroad.discoroad", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Road, false, false, false, true, "DiscoFloor");
			unlocks.Add(u);
			
			u = new Unlockable("twistyroad.waterroad", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Road, false, false, false, true, "WaterFlowing");
			unlocks.Add(u);
			
			u = new Unlockable("twistyroad.lavagate", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Glass, false, false, false, true, "lava_gate");
			unlocks.Add(u);
			
			u = new Unlockable("twistyroad.starrygate", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Glass, false, false, false, true, "StarryGate");
			unlocks.Add(u);
			
			u = new Unlockable("twistyroad.colorgate", "Premium", 1, Unlockable.Challenge.Premium, Unlockable.Reward.Glass, false, false, false, true, "ColorCycleGate");
			unlocks.Add(u);
		}
	}

	/// <summary>
	/// Replaces each premium challenge's description with the localized price string for its ID.
	/// premiumList exists only after Start, so this must not run earlier.
	/// </summary>
	public void _addLocalizedPriceToPremiumChallenges() {
		foreach (Unlockable u in premiumList) {
			u.description = VoodooSauce.GetLocalizedProductPrice(u.ID);
		}
	}

	/// <summary>
	/// Runs at once if Start has finished; otherwise it sets a flag that Start reads. Either way,
	/// prices are applied whether they arrive before or after setup.
	/// </summary>
	public static void AddLocalizedPriceToPremiumChallenges() {
		if (instance != null && setupDone) {
			instance._addLocalizedPriceToPremiumChallenges();
		}
		else {
			shouldAddLocalizedPricesToPremiumChallenges = true;
		}
	}

	/// <summary>
	/// The order matters here. The placeholder comes first, then the stats and first-login time,
	/// then challenge creation, then LoadUnlock, which needs the loaded totals to judge unlocks,
	/// and only then the lists. Clearing the static list first keeps a second manager from
	/// duplicating entries.
	/// </summary>
	void Start () {
		unlocks.Clear();
		emptyUnlock = new Unlockable("null", "null", 0, Unlockable.Challenge.Null, Unlockable.Reward.Null, false, false, false, false, string.Empty);
		unlocks.Add(emptyUnlock);

		//Init cumulative stats
		GamesPlayedTotal = PlayerPrefs.GetInt(GamesPlayedTotalPPID, 0);
		PointsScoredTotal = PlayerPrefs.GetInt(PointsScoredTotalPPID, 0);
		RevivesUsedTotal = PlayerPrefs.GetInt(RevivesUsedTotalPPID, 0);
		GlassSmashedTotal = PlayerPrefs.GetInt(GlassSmashedTotalPPID, 0);
		SkipsTotal = PlayerPrefs.GetInt(SkipsTotalPPID, 0);
		DistanceRolledTotal = PlayerPrefs.GetInt(DistanceRolledTotalPPID, 0);
		SkipsBest = PlayerPrefs.GetInt(SkipsBestPPID, 0);
		// With no stored first-login value, the current time is used and stored below, so the
		// LoginStreak clock starts at the first launch.
		FirstLogin = PlayerPrefs.GetString("firstlogin", DateTime.Now.ToBinary().ToString());
		GrindTotal = PlayerPrefs.GetInt(GrindTotalPPID, 0);

		if (!PlayerPrefs.HasKey("firstlogin")) {
			PlayerPrefs.SetString("firstlogin", FirstLogin);
		}

		//Init Skins
		SelectedBall = PlayerPrefs.GetString(SelectedBallPPID, "default_ball");
		SelectedRoad = PlayerPrefs.GetString(SelectedRoadPPID, "default_road");
		SelectedGlass = PlayerPrefs.GetString(SelectedGlassPPID, "default_glass");
		
		CreateChallenges();

		//Load overrides (challnenge states)
		foreach (Unlockable u in unlocks) {
			LoadUnlock(u);
		}

		gameTotalList = new List<Unlockable>();
		pointTotalList = new List<Unlockable>();
		pointsInRoundList = new List<Unlockable>();
		revivesList = new List<Unlockable>();
		smashGateList = new List<Unlockable>();
		skipsTotalList = new List<Unlockable>();
		skipsInRoundList = new List<Unlockable>();
		distanceRolledList = new List<Unlockable>();
		grindTotalList = new List<Unlockable>();
		scoreExactlyList = new List<Unlockable>();
		levelsTotalList = new List<Unlockable>();
		premiumList = new List<Unlockable>();

		// The placeholder, LoginStreak and Currency challenges reach the final branch and log a
		// warning here.
		foreach (Unlockable u in unlocks) {
			if (u.type == Unlockable.Challenge.GamesTotal) {
				gameTotalList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.PointsTotal) {
				pointTotalList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.PointsInRound) {
				pointsInRoundList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.RevivesTotal) {
				revivesList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.SmashGatesTotal) {
				smashGateList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.SkipsTotal) {
				skipsTotalList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.SkipsInRound) {
				skipsInRoundList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.DistanceRolledTotal) {
				distanceRolledList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.GrindTotal) {
				grindTotalList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.ScoreExactly) {
				scoreExactlyList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.LevelsTotal) {
				levelsTotalList.Add(u);
			}
			else if (u.type == Unlockable.Challenge.Premium) {
				premiumList.Add(u);
			}
			else {
				Debug.Log("WARNING: Unable to recognize Unlockable type for type lists! Skiping type: " + u.type);
			}
		}

		ballUnlockables = new List<Unlockable>();
		roadUnlockables = new List<Unlockable>();
		glassUnlockables = new List<Unlockable>();

		// The placeholder has Reward.Null, so the error branch logs once on every start.
		foreach (Unlockable u in unlocks) {
			if (u.rewardType == Unlockable.Reward.Ball) {
				ballUnlockables.Add(u);
			}
			else if (u.rewardType == Unlockable.Reward.Road) {
				roadUnlockables.Add(u);
			}
			else if (u.rewardType == Unlockable.Reward.Glass) {
				glassUnlockables.Add(u);
			}
			else {
				Debug.Log("ERROR: Unable to recognize Unlockable reward type! Type: " + u.rewardType);
			}
		}

		// Applies prices that arrived before setup finished.
		if (shouldAddLocalizedPricesToPremiumChallenges) {
			_addLocalizedPriceToPremiumChallenges();
		}

        print("Challenge Manager Setup Done");
        // From now on, AddLocalizedPriceToPremiumChallenges applies prices directly.
        setupDone = true;
	}

	/// <summary>
	/// Resolves the selected ID each call. An unknown ID reads the placeholder's flag.
	/// </summary>
	public static bool IsCurrentBallPremium() {
		Unlockable u = FindByID(SelectedBall);
		return u.isPremium;
	}

	public static bool IsCurrentRoadPremium() {
		Unlockable u = FindByID(SelectedRoad);
		return u.isPremium;
	}

	public static bool IsCurrentGlassPremium() {
		Unlockable u = FindByID(SelectedGlass);
		return u.isPremium;
	}

	public static GameObject GetCurrentBallPrefab() {
		Unlockable u = FindByID(SelectedBall);
		return u.GetPrefab();
	}
	
	/// <summary>
	/// Returns the selected material only when the selected challenge is a Ball reward with a
	/// loaded material. Otherwise, for example when the ID resolves to the placeholder or the
	/// resource was missing, it returns the inspector's defaultBall.
	/// </summary>
	public static Material GetCurrentBall() {
		Unlockable u = FindByID(SelectedBall);

		if (u.rewardType == Unlockable.Reward.Ball && u.ballMaterial != null) {
			return u.ballMaterial;
		}

		return instance.defaultBall;
	}

	/// <summary>
	/// Accepts any ID that exists and checks neither that it is unlocked nor that it is a ball.
	/// GetCurrentBall covers a wrong reward type by falling back to the default. The choice is
	/// written to PlayerPrefs at once.
	/// </summary>
	public static void SetCurrentBall(string ID) {
		if (FindByID(ID).type != Unlockable.Challenge.Null) {
			SelectedBall = ID;

			PlayerPrefs.SetString(SelectedBallPPID, SelectedBall);
		}
		else {
			Debug.Log("ERROR! Tried to select a ball with ID that can't be found ID: " + ID);
		}
	}

	/// <summary>
	/// Follows the same fallback rule as GetCurrentBall, using splineMaterial and defaultRoad.
	/// </summary>
	public static Material GetCurrentRoad() {
		Unlockable u = FindByID(SelectedRoad);

		if (u.rewardType == Unlockable.Reward.Road && u.splineMaterial != null) {
			return u.splineMaterial;
		}

        print("default texture fallback");
		return instance.defaultRoad;
	}

	/// <summary>
	/// Follows the same existence-only check as SetCurrentBall.
	/// </summary>
	public static void SetCurrentRoad(string ID) {
		if (FindByID(ID).type != Unlockable.Challenge.Null) {
			SelectedRoad = ID;

			PlayerPrefs.SetString(SelectedRoadPPID, SelectedRoad);
		}
		else {
			Debug.Log("ERROR! Tried to select a road with ID that can't be found ID: " + ID);
		}
	}

	/// <summary>
	/// Follows the same fallback rule as GetCurrentBall, using glassMaterial and defaultGlass.
	/// </summary>
	public static Material GetCurrentGlass() {
		Unlockable u = FindByID(SelectedGlass);

		if (u.rewardType == Unlockable.Reward.Glass && u.glassMaterial != null) {
			return u.glassMaterial;
		}

		return instance.defaultGlass;
	}

	/// <summary>
	/// Follows the same existence-only check as SetCurrentBall.
	/// </summary>
	public static void SetCurrentGlass(string ID) {
		if (FindByID(ID).type != Unlockable.Challenge.Null) {
			SelectedGlass = ID;

			PlayerPrefs.SetString(SelectedGlassPPID, SelectedGlass);
		}
		else {
			Debug.Log("ERROR! Tried to select a glass with ID that can't be found ID: " + ID);
		}
	}

	/// <summary>
	/// Does a linear search over unlocks for an exact, case-sensitive ID match, and the first match
	/// wins. With no manager, or no match, the placeholder is returned, so after Start callers
	/// reading fields always get an object.
	/// </summary>
	public static Unlockable FindByID(string ID) {
		if (instance == null) {
			Debug.Log("ERROR: Tried to find Unlockable by ID: " + ID + " but there was no active Challenge Manager!");
			return emptyUnlock;
		}

		foreach (Unlockable u in unlocks) {
			if (u.ID == ID) {
				return u;
			}
		}

		Debug.Log("Didn't find matching ID, returned an Empty unlockable. ID: " + ID);
		return emptyUnlock;
	}

	public static Sprite GetUnlockImage(string ID) {
		return FindByID(ID).unlockImage;
	}

	public static string GetUnlockDescription(string ID) {
		return FindByID(ID).description;
	}

	public static bool GetUnlockIsUnlocked(string ID) {
		return FindByID(ID).isUnlocked;
	}

	public static bool GetUnlockHasNotified(string ID) {
		return FindByID(ID).hasNotifySeen;
	}
	
	/// <summary>
	/// True for a challenge that is unlocked but whose notification has not been marked seen. Each
	/// call does two lookups.
	/// </summary>
	public static bool GetUnlockShouldNotify(string ID) {
		return !GetUnlockHasNotified(ID) && GetUnlockIsUnlocked(ID);
	}
	
	public static bool GetUnlockHasPoppedUp(string ID) {
		return FindByID(ID).hasPopupSeen;
	}
	
	/// <summary>
	/// True while the challenge is unlocked and its popup flag is still false.
	/// </summary>
	public static bool GetUnlockShouldPopUp(string ID) {
		return !GetUnlockHasPoppedUp(ID) && GetUnlockIsUnlocked(ID);
	}

	/// <summary>
	/// Changes the flag in memory and writes that challenge's file immediately.
	/// </summary>
	public static void SetUnlockNotifySeen(string ID, bool hasSeen) {
		FindByID(ID).hasNotifySeen = hasSeen;

		SaveUnlock(ID);
	}

	/// <summary>
	/// Like SetUnlockNotifySeen, this saves straight after the change.
	/// </summary>
	public static void SetUnlockPopupSeen(string ID, bool hasSeen) {
		FindByID(ID).hasPopupSeen = hasSeen;

		SaveUnlock(ID);
	}

	/// <summary>
	/// Returns the shared list itself, so a caller that modifies it modifies the manager's list.
	/// Without a manager, a fresh empty list is returned instead.
	/// </summary>
	public static List<Unlockable> GetBallUnlockables() {
		if (instance == null) {
			Debug.Log("ERROR: Tried to get ball but there was no active Challenge Manager");
			return new List<Unlockable>();
		}

		return ballUnlockables;
	}

	public static List<Unlockable> GetRoadUnlockables() {
		if (instance == null) {
			Debug.Log("ERROR: Tried to get road but there was no active Challenge Manager");
			return new List<Unlockable>();
		}

		return roadUnlockables;
	}

	public static List<Unlockable> GetGlassUnlockables() {
		if (instance == null) {
			Debug.Log("ERROR: Tried to get glass but there was no active Challenge Manager");
			return new List<Unlockable>();
		}

		return glassUnlockables;
	}

	/// <summary>
	/// Logs an error on every call and needs an active instance.
	/// </summary>
	public static Material GetNullMaterial() {
		Debug.Log("ERROR: Null texture retrieved for an object");
		return instance.nullMaterial;
	}

	/// <summary>
	/// Returns the ratio, from 0 to 1, of unlocked entries, with the placeholder counted in the
	/// denominator. For example, 10 unlocked out of 40 entries gives 0.25.
	/// </summary>
	public static float GetCompletePercentAll() {
		float complete = 0;

		foreach (Unlockable u in unlocks) {
			if (u.isUnlocked) {
				complete++;
			}
		}

		return complete / unlocks.Count;
	}

	/// <summary>
	/// Gives the same ratio over ball rewards only. Because this is float division, an empty list
	/// gives NaN rather than an exception.
	/// </summary>
	public static float GetCompletePercentBall() {
		float complete = 0;

		foreach (Unlockable u in ballUnlockables) {
			if (u.isUnlocked) {
				complete++;
			}
		}

		return complete / ballUnlockables.Count;
	}
	
	public static float GetCompletePercentRoad() {
		float complete = 0;

		foreach (Unlockable u in roadUnlockables) {
			if (u.isUnlocked) {
				complete++;
			}
		}

		return complete / roadUnlockables.Count;
	}
	
	public static float GetCompletePercentGlass() {
		float complete = 0;

		foreach (Unlockable u in glassUnlockables) {
			if (u.isUnlocked) {
				complete++;
			}
		}

		return complete / glassUnlockables.Count;
	}

	/// <summary>
	/// Goes through the ID-based getters, so each entry costs two further FindByID searches.
	/// </summary>
	public static List<Unlockable> GetListOfShouldPopups() {
		List<Unlockable> shouldList = new List<Unlockable>();

		foreach (Unlockable u in unlocks) {
			if (GetUnlockShouldPopUp(u.ID)) {
				shouldList.Add(u);
			}
		}

		return shouldList;
	}

	/// <summary>
	/// Like the overload below, but keeps only entries of the given reward type.
	/// </summary>
	public static List<Unlockable> GetListOfShouldNotify(Unlockable.Reward rewardType) {
		List<Unlockable> shouldList = new List<Unlockable>();

		foreach (Unlockable u in unlocks) {
			if (GetUnlockShouldNotify(u.ID) && u.rewardType == rewardType) {
				shouldList.Add(u);
			}
		}

		return shouldList;
	}

	public static List<Unlockable> GetListOfShouldNotify() {
		List<Unlockable> shouldList = new List<Unlockable>();
		
		foreach (Unlockable u in unlocks) {
			if (GetUnlockShouldNotify(u.ID)) {
				shouldList.Add(u);
			}
		}
		
		return shouldList;
	}

	/// <summary>
	/// Judges a challenge against stored values and is used only by LoadUnlock. Thresholds are
	/// inclusive: a GamesTotal target of 40 passes at exactly 40 games. PointsInRound reads the
	/// "best" PlayerPrefs key and SkipsInRound reads SkipsBest rather than round counters.
	/// Currency, Premium and Null types, and LoginStreak without FirstLogin, fall through to false.
	/// </summary>
	static bool CheckShouldUnlock(Unlockable u) {
		if (u.type == Unlockable.Challenge.PointsTotal) {
			if (u.targetValue <= PointsScoredTotal) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.PointsInRound) {
			if (u.targetValue <= PlayerPrefs.GetInt("best")) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.GamesTotal) {
			if (u.targetValue <= GamesPlayedTotal) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.RevivesTotal) {
			if (u.targetValue <= RevivesUsedTotal) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.SmashGatesTotal) {
			if (u.targetValue <= GlassSmashedTotal) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.SkipsTotal) {
			if (u.targetValue <= SkipsTotal) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.SkipsInRound) {
			if (u.targetValue <= SkipsBest) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.DistanceRolledTotal) {
			if (u.targetValue <= DistanceRolledTotal) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.LoginStreak && FirstLogin != null) {
			// FirstLogin is parsed back from its ToBinary text, and an unparsable value means no
			// unlock. Only dates are compared, so a first login at 23:50 meets a target of 1 at
			// 00:00 on the next day.
			DateTime dateFirstLoggedIn = DateTime.Now;
			
			try {
				dateFirstLoggedIn = DateTime.FromBinary(Int64.Parse(FirstLogin));
			}
			catch {
				return false;
			}

			if (DateTime.Now.Date >= dateFirstLoggedIn.AddDays(u.targetValue).Date) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.LevelsTotal) {
			// LevelManager.instance must already exist when LoadUnlock runs during Start.
			if (LevelManager.instance.GetNumberCompleted() >= u.targetValue) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.ScoreExactly) {
			// Compares with Points, the last round's score, which is 0 on a fresh launch.
			if (u.targetValue == Points) {
				return true;
			}
			else {
				return false;
			}
		}
		else if (u.type == Unlockable.Challenge.GrindTotal) {
			if (GrindTotal >= u.targetValue) {
				return true;
			}
			else {
				return false;
			}
		}

		return false;
	}

	//Check and unlock cash cost skins
	public static void UnlockCurrencyChallenge(Unlockable u) {
		if (!u.isUnlocked && GameManager.Currency >= u.targetValue) {
			u.isUnlocked = true;
			u.hasNotifySeen = true;
			u.hasPopupSeen = true;
			SaveUnlock(u.ID);

			GameManager.Currency -= u.targetValue;
			DataManager.SetCurrency(GameManager.Currency);
		}
	}

	/// <summary>
	/// Marks the challenge owned and seen, then saves it. A call on an already unlocked challenge
	/// changes nothing.
	/// </summary>
	public static void UnlockPremiumChallenge(Unlockable u) {
		if (!u.isUnlocked) {
			u.isUnlocked = true;
			u.hasNotifySeen = true;
			u.hasPopupSeen = true;
			SaveUnlock(u.ID);
		}
	}

	/// <summary>
	/// Does the same after resolving the ID through FindByID.
	/// </summary>
	public static void UnlockPremiumChallenge(string id) {
		Unlockable foundUnlock = FindByID(id);

		if (!foundUnlock.isUnlocked) {
			foundUnlock.isUnlocked = true;
			foundUnlock.hasNotifySeen = true;
			foundUnlock.hasPopupSeen = true;
			SaveUnlock(foundUnlock.ID);
		}
	}



	//Round Stats

	public static void BeginRound() {
		DistanceRolledThisRound = 0;
		SkipsThisRound = 0;
		Points = 0;
		GrindThisRound = 0;
	}

	/// <summary>
	/// Totals are raised before their checks, and GamesPlayedTotal is incremented before the games
	/// check, so play_2_games unlocks at the end of the second round. Revive, gate and skip totals
	/// were raised during the round. Unlocks here set only isUnlocked and leave the seen flags as
	/// they were, so they surface through the popup and notify queries. Totals are saved before the
	/// unlock files.
	/// </summary>
	public static void EndRound(int score) {
		List<Unlockable> unlocksToSave = new List<Unlockable>();
		Points = score;

		PointsScoredTotal += score;
		
		foreach (Unlockable u in pointTotalList) {
			if (PointsScoredTotal >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		foreach (Unlockable u in pointsInRoundList) {
			if (score >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		GamesPlayedTotal++;
		
		foreach (Unlockable u in gameTotalList) {
			if (GamesPlayedTotal >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		foreach (Unlockable u in revivesList) {
			if (RevivesUsedTotal >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		foreach (Unlockable u in smashGateList) {
			if (GlassSmashedTotal >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		foreach (Unlockable u in skipsTotalList) {
			if (SkipsTotal >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		// Uses this round's count and runs before SkipsBest is raised below.
		foreach (Unlockable u in skipsInRoundList) {
			if (SkipsThisRound >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		if (SkipsThisRound > SkipsBest) {
			SkipsBest = SkipsThisRound;
		}

		// Distance stays a float during the round and is rounded once here; for example, 12.6 adds
		// 13 to the integer total.
		DistanceRolledTotal += Mathf.RoundToInt(DistanceRolledThisRound);
		
		foreach (Unlockable u in distanceRolledList) {
			if (DistanceRolledTotal >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		// Grind time is rounded the same way, so 0.4 in a round adds nothing.
		GrindTotal += Mathf.RoundToInt(GrindThisRound);
		
		foreach (Unlockable u in grindTotalList) {
			if (GrindTotal >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		foreach(Unlockable u in scoreExactlyList) {
			// Matches against this round's score only.
			if (score == u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		SaveCumulativePlayerPrefs();

		foreach(Unlockable u in unlocksToSave) {
			SaveUnlock(u.ID);
		}
	}

	/// <summary>
	/// Checks level challenges against LevelManager's completed count and saves any that unlock. It
	/// writes no PlayerPrefs totals.
	/// </summary>
	public static void EndLevel() {
		List<Unlockable> unlocksToSave = new List<Unlockable>();

		foreach(Unlockable u in levelsTotalList) {
			if (LevelManager.instance.GetNumberCompleted() >= u.targetValue && !u.isUnlocked) {
				u.isUnlocked = true;
				unlocksToSave.Add(u);
			}
		}

		foreach(Unlockable u in unlocksToSave) {
			SaveUnlock(u.ID);
		}
	}

	/// <summary>
	/// Raises the gate total, which is checked and saved only at EndRound.
	/// </summary>
	public static void GlassHit(int pointValue) {
		GlassSmashedTotal++;
	}

	/// <summary>
	/// Counts toward both the lifetime total and this round's count.
	/// </summary>
	public static void Skipped() {
		SkipsTotal++;
		SkipsThisRound++;
	}

	public static void Revived() {
		RevivesUsedTotal++;
	}

	/// <summary>
	/// Adds to the round's float distance, which EndRound rounds into the total.
	/// </summary>
	public static void RollDistance(float distance) {
		DistanceRolledThisRound += distance;
	}

	public static void GrindDistance(float distance) {
		GrindThisRound += distance;
	}
}
