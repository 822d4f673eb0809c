/*
 * Loops two stacked images vertically, wrapping each offset with modulo so one image re-enters as
 * the other leaves.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageScroll : MonoBehaviour {

	float height = 175;

	public float ScrollRate;

	public Image img1;
	public Image img2;

	float img1y = 0;
	float img2y = 0;


	// Use this for initialization
	void Start ()
	{
		// Offsets start one height apart so the two images tile.
		if(ScrollRate > 0)
		{
			img1y = height;
			img2y = 0;
		}
		else
		{
			img1y = 0;
			img2y = -height;
		}

	}
	
	// Update is called once per frame
	void Update ()
	{

		img1y += ScrollRate*Time.deltaTime;
		img2y += ScrollRate*Time.deltaTime;

		if(ScrollRate > 0)
		{
			// For example, img1y=175 gives -175+175=0 and img2 sits at -175; an offset reaching
			// 350 wraps back to -175.
			img1.transform.localPosition = new Vector3(0,-1*height + (img1y % (height*2)),0);
			img2.transform.localPosition = new Vector3(0,-1*height + (img2y % (height*2)),0);
		}
		else
		{
			img1.transform.localPosition = new Vector3(0,1*height + (img1y % (height*2)),0);
			img2.transform.localPosition = new Vector3(0,1*height + (img2y % (height*2)),0);
		}

	}
}
