/*
 * Chooses road materials from a list shared by all instances. On a new game, the first Awake can
 * shuffle the materials into the static list when random road colours are being tested, and an
 * empty list is filled in inspector order. SetMaterial and GetRoadColor index that list modulo its
 * length, so any non-negative index wraps around.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialController : MonoBehaviour
{
    /// <summary>
    /// Static, so every road segment sees the same order. It persists until ShuffleMaterials clears
    /// it.
    /// </summary>
    static List<Material> staticMaterials = new List<Material>();
    public static bool newGame = true;

    private void Awake()
    {
        if (newGame) {
            ShuffleMaterials();
        }

        if (staticMaterials.Count == 0) {
            for (int ndx = 0; ndx < materials.Count; ndx++)
            {
                staticMaterials.Add(materials[ndx]);
            }
        }
    }

    void Start() {
        

        if (!ABTestManager.TestingRoadColors) {
            mr.material = materials[0];
        }
    }

    /// <summary>
    /// Draws without replacement from a copy, giving a random ordering of the same materials.
    /// newGame is cleared so later instances keep this order.
    /// </summary>
    public void ShuffleMaterials() {
        if (ABTestManager.TestingRandomRoadColors) {
            List<Material> tempMats = new List<Material>();
            foreach (Material mat in materials) {
                tempMats.Add(mat);
            }
            staticMaterials.Clear();
            for (int ndx = 0; ndx < materials.Count; ndx++) {
                int randNdx = Random.Range(0, tempMats.Count);
                staticMaterials.Add(tempMats[randNdx]);
                tempMats.RemoveAt(randNdx);
            }
            print("set static mats");
        }
        newGame = false;
    }

    public List<Material> materials;
    public MeshRenderer mr;
    public List<Color> colors;
    public void SetMaterial(int ndx) {
        if (ABTestManager.TestingRoadColors) {
            print(staticMaterials.Count);
            // Example: with 4 materials, index 6 picks entry 2.
            mr.material = staticMaterials[ndx % staticMaterials.Count];
            print("set mat");
        }
    }

    public Color GetRoadColor(int ndx) {
        print("GetRoadColor" + staticMaterials[ndx % staticMaterials.Count].color.ToString());
        return staticMaterials[ndx % staticMaterials.Count].color;
    }
}
