/*
 * Applies the current road texture to every listed material, and the current glass colour and
 * texture to the glass material, when UpdateMaterialTexture is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinMatController : MonoBehaviour {

	public List<Material> materials;
	public Material glassMat;

	void Start () {
	
	}


	public void UpdateMaterialTexture(){
		foreach (Material mat in materials){
			mat.SetTexture("_MainTex", ChallengeManager.GetCurrentRoad().mainTexture);
		}
		glassMat.color = ChallengeManager.GetCurrentGlass().color;
		glassMat.SetTexture("_MainTex", ChallengeManager.GetCurrentGlass().mainTexture);
	}
}
