using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageAlternator : MonoBehaviour {

	public List<Sprite> sprites;


	public float timeBetweenImages;

	Image img;

	// Use this for initialization
	void Start () 
	{

		img = GetComponent<Image>();


	}
	
	// Update is called once per frame
	void Update ()
	{

		// Rounding switches frames halfway through each interval; timeBetweenImages must be
		// nonzero and sprites nonempty.
		img.sprite = sprites[Mathf.RoundToInt(Time.time / timeBetweenImages) % sprites.Count];



	}
}
