/*
 * Holds a static list of road materials shared by all instances. Setup empties it and AddMaterial
 * appends without checking for duplicates, so run Setup before adding materials again.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadMaterialController : MonoBehaviour
{
    public static List<Material> roadMaterials = new List<Material>();

    // Use this for initialization
    void Start() {
        
    }

    public static void Setup() {
        roadMaterials.Clear();
    }

    public static void AddMaterial(Material mat) {
        roadMaterials.Add(mat);
    }

    public static void Refresh() {
        Material mat = ChallengeManager.GetCurrentRoad();

        foreach (Material m in roadMaterials) {
        }
    }

    // Update is called once per frame
    void Update() {
    }
}
