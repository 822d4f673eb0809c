/*
 * Static helpers that read and write PlayerPrefs keys for play counters, currency, ad removal, the
 * haptic setting and the stage rank. Only RemoveAds calls Save; the other writes wait for Unity's
 * next PlayerPrefs save.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    public static int GetGamesPlayed()
    {
        return PlayerPrefs.GetInt("gamesPlayed", 0);
	}

    public static int GetSessions()
    {
        return PlayerPrefs.GetInt("sessions", 0);
	}

    public static void IncSessions()
    {
        // Increments by reading the stored value and writing it back plus one, so a missing key
        // becomes 1.
        PlayerPrefs.SetInt("sessions", GetSessions() + 1);
	}

    public static void IncGamesPlayed()
    {
        PlayerPrefs.SetInt("gamesPlayed", GetGamesPlayed() + 1);
    }

    public static int GetCurrency()
    {
        return PlayerPrefs.GetInt("currency", 0);
    }

    public static void SetCurrency(int amt)
    {
        PlayerPrefs.SetInt("currency", amt);
    }

    public static void RemoveAds()
    {
        PlayerPrefs.SetInt("removeAds", 1);
        PlayerPrefs.Save();
    }

    public static bool HapticOn()
    {
        // A missing key defaults to 1, so haptics count as on until they are turned off.
        return PlayerPrefs.GetInt("haptic", 1) == 1;
    }

    public static void SetHaptic(bool b)
    {
        if(b)
            PlayerPrefs.SetInt("haptic", 1);
        else
            PlayerPrefs.SetInt("haptic", 0);
    }

    public static bool HasRemovedAds()
    {
        // There is no default here, so a missing key reads 0 and ads count as not removed.
        return PlayerPrefs.GetInt("removeAds") == 1;
    }

    public static int GetStage()
    {
        // Reads 0 when no stage has been stored.
        return PlayerPrefs.GetInt("stageRank");
    }

    public static void SetStage(int v)
    {
        PlayerPrefs.SetInt("stageRank", v);
	}
}
