/*
 * Assigns the player to an A/B test cohort once, keeps it in PlayerPrefs, and exposes static
 * feature flags for the rest of the game. On Start it loads any saved cohort, sets every flag to a
 * fixed value, and asks VoodooSauce for a cohort only when none was saved, then stores the result.
 * The flag values here do not depend on the cohort.
 */
using UnityEngine;

public class ABTestManager : MonoBehaviour
{
	private const string scoringCohortId = "scoring";
	private const string roadColorsCohortId = "roadcolors";
	private const string thinsCohortId = "thins";
	private const string controlCohortId = "Control";

    private const string ads120Id = "ads120";
    private const string feverId = "fever";
    private const string easyId = "easy";
    private const string hardId = "hard";
    private const string ads60303Id = "ads60303";
    private const string ads60603Id = "ads60603";
    private const string levelsId = "levels";
    private const string currencyId = "coins_unlock_skins";
    private const string randomRoadColorsId = "random_road_colors";
    private const string easierSkipsId = "easier_skips";
    private const string fallingPlatformsId = "fall_between_platforms";
    private const string noPremiumSkinsId = "no_premium_skins";
    private const string stagesModeId = "stages_mode";
    private const string stagesModeNoEndlessId = "stages_mode_no_endless";


    /// <summary>
    /// Other code can read these flags, but only this component sets them. They stay false until
    /// Start runs.
    /// </summary>
    public static bool TestingScoring { get; private set; }
    public static bool TestingRoadColors { get; private set; }
    public static bool TestingThins { get; private set; }
    public static bool TestingAds120 { get; private set; }
    public static bool TestingFever { get; private set; }
	public static bool TestingEasy { get; private set; }
    public static bool TestingHard { get; private set; }
    public static bool TestingAds60303 { get; private set; }
    public static bool TestingAds60603 { get; private set; }
    public static bool TestingLevels { get; private set; }
    public static bool TestingCurrency { get; private set; }
    public static bool TestingRandomRoadColors { get; private set; }
    public static bool TestingEasierSkips { get; private set; }
    public static bool TestingFallingPlatforms { get; private set; }
    public static bool TestingNoPremiumSkins { get; private set; }
    public static bool TestingStagesMode { get; private set; }
    public static bool TestingStagesModeNoEndless { get; private set; }


    public void Start()
	{
		// This must run before the empty check below, because it loads the saved cohort into the
		// static field, or an empty string when no key exists.
		GetSavedCohort();
		TestingScoring = false; // NOT ACTIVATED
        TestingRoadColors = true;
		TestingThins = true;
        TestingAds120 = true;
        TestingFever = false;

        TestingLevels = true;
        TestingHard = true;
        TestingAds60303 = true;

        TestingEasy = false;
        TestingAds60603 = false;

        TestingCurrency = true;
        TestingRandomRoadColors = false;
        TestingFallingPlatforms = false;
        TestingEasierSkips = false;

        TestingNoPremiumSkins = false;
        TestingStagesMode = true;
        TestingStagesModeNoEndless = false;

        // The cohort is fetched only when none was saved, so on later launches the stored value is
        // kept.
        if (cohort == string.Empty)
		{
			string newCohort = VoodooSauce.GetPlayerCohort();
			print("newCohort: " + newCohort);

			// A "Control" answer is stored as is, and any other answer is stored as "default", so
			// only these two values are ever saved.
			if (newCohort == controlCohortId)
			{
				cohort = controlCohortId;
			}
			else
			{
				cohort = "default";
			}

			// Save writes the preference to disk right away, so the cohort is kept even if the app
			// quits before Unity saves it on its own.
			PlayerPrefs.SetString("savedCohort", cohort);
			PlayerPrefs.Save();
		}
		
		print("cohort: " + cohort);
	}


	/// <summary>
	/// The field is static, so all instances share it, and each Start reloads it from PlayerPrefs.
	/// </summary>
	private static string cohort = string.Empty;
	private string GetSavedCohort()
	{
		cohort = PlayerPrefs.GetString("savedCohort", string.Empty);
		return cohort;
	}

	void Update()
	{

	}
}
