/*
 * Shows a frames-per-second readout averaged over each update interval, colored red below 10,
 * yellow below 30 and white otherwise; it disables itself when no Text is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
	public Text FPSText;
	public float updateInterval = 0.5f;

	float accum;
	int frames;
	float timeleft;

	void Start()
	{
		if (!FPSText) 
		{
			Debug.Log("FPSCounter needs a Text component!");
			enabled = false;
			return;
		}

		timeleft = updateInterval;
	}

	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds the per-frame rate scaled by timeScale: at 60 frames per second over a 0.5-second
		// interval, about 30 frames each add 60, so accum/frames gives 60.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			FPSText.text = format;
			
			if(fps < 10)
				FPSText.color = Color.red;
			else if(fps < 30)
				FPSText.color = Color.yellow;
			else
				FPSText.color = Color.white;
			
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
