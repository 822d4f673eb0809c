/*
 * Models one playable level: its id, display name, localized description, level type and tuning
 * values (speed, camera angle, rotation flag, target count), plus two progress flags kept in a
 * small JSON file per level in the persistent data folder. The constructor localizes the
 * description and then calls Load, so saved progress is applied as soon as an instance exists.
 * Prefabs are loaded from Resources under "Levels/" plus the id, either at once or through a
 * ResourceRequest.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.IO;

public class Level
{
    public string id, description, name;
    public bool isCompleted, hasPlayed;

    public int targetValue;

    public LevelType levelType;

    public float speed = 1f;

    public float cameraAngle = 37f;

    public bool doRotates = true;

    public Level(string id, string name, string description, LevelType levelType, float speed = 1f, int targetValue = 1, float cameraAngle = 37f, bool doRotates = true)
    {
        this.id = id;

        // The description is resolved once, here: the key is looked up and every capital X in the
        // result is replaced by targetValue, so "collect_level" with a target of 5 puts "5" in
        // place of each X.
        this.description = GetTranslatedDescription(description, targetValue);

        this.name = name;

        this.levelType = levelType;

        this.targetValue = targetValue;

        this.speed = speed;

        this.cameraAngle = cameraAngle;

        this.doRotates = doRotates;

        // Load has to run after id is assigned, because the save file path is built from id.
        Load();
    }

    private string GetFullFilePath()
    {
        // One file per level, for example id "level1" maps to persistentDataPath/level1.gd.
        return Application.persistentDataPath + "/" + id + ".gd";
    }

    private string GetTranslatedDescription(string descriptionID, int replaceValue)
    {
        // An empty key skips the localization lookup and leaves the description empty.
        if (descriptionID == string.Empty)
        {
            return string.Empty;
        }
            
        string localized = LocalizationManager.instance.GetLocalizedValue(descriptionID);
 
        string final = localized.Replace("X", replaceValue.ToString());

        return final;
    }

    public GameObject GetLevelPrefab()
    {
        GameObject prefab = Resources.Load("Levels/" + id) as GameObject;

        return prefab;
    }

    public List<GameObject> GetListOfLevelPrefabs()
    {
        GameObject prefab = Resources.Load("Levels/" + id) as GameObject;

        List<GameObject> prefabs = new List<GameObject>();

        prefabs.Add(prefab);

        return prefabs;
    }

    public ResourceRequest GetLevelPrefabAsync()
    {
        ResourceRequest req = Resources.LoadAsync("Levels/" + id);

        return req;
    }

    /// <summary>
    /// Only the two progress flags are written; the id field of LevelSaveData stays unset. Write
    /// failures are logged and swallowed, so callers never see an exception.
    /// </summary>
    public void Save()
    {
        LevelSaveData data = new LevelSaveData();

        data.isCompleted = isCompleted;
        data.hasPlayed = hasPlayed;

        try
        {
            string json = JsonUtility.ToJson(data);

            try
            {
                File.WriteAllText(GetFullFilePath(), json);
                Debug.Log("Saved unlock ID:" + id + " successfully");
            }catch(System.Exception e)
            {
                Debug.Log("ERROR! Saving unlock with ID: " + id +" failed!");
                Debug.Log(e.Message);
            }
        }
        catch { }
        
    }

    private void Load()
    {
        // With no file, both flags stay false. Unreadable or malformed content is ignored without
        // any log.
        if (File.Exists(GetFullFilePath()))
        {
            try
            {
                LevelSaveData data = JsonUtility.FromJson<LevelSaveData>(File.ReadAllText(GetFullFilePath()));

                if (data != null)
                {
                    isCompleted = data.isCompleted;
                    hasPlayed = data.hasPlayed;
                }
            }
            catch { }
        }
    }

}

[System.Serializable]
public class LevelSaveData
{
    public string id;
    public bool isCompleted;
    public bool hasPlayed;
}
