/*
 * Plays the hacker level-up animation as a chain of timed steps. LevelUp raises hackerLevel, and
 * each step schedules or calls the next one by name. The circles rotate and shrink away, the
 * pyramids play a level-up, the meter sprite is updated, new circles grow in and the level text
 * slides in.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UINetwork))]
public class UINetworkHackerLevel : MonoBehaviour {

	[SerializeField] private UINetworkHackerLevelCircle[] circles;
	[SerializeField] private UINetworkPyramid[] pyramids;
	[SerializeField] private UISprite meter;
	[SerializeField] private UINetworkHackerLevelText levelTitle;
	[SerializeField] private UINetworkHackerLevelText levelNumber;
	[SerializeField] private ParticleSystem electricParticle;
	[SerializeField] private ParticleSystem shockwaveParticle;
	/// <summary>
	/// Enabled at the start of the level-up chain and disabled again in TuenOnText at its end.
	/// </summary>
	[SerializeField] private Collider transparentLargeButton;

	[Range(0, 5)]
	public int hackerLevel = 0;

	void Start()
	{
		levelNumber.GetComponent<UISprite>().spriteName = "num" + hackerLevel;
		meter.spriteName = "meter" + hackerLevel;
		transparentLargeButton.enabled = false;
	}

	void LevelUp()
	{
		// Rejects a level up once hackerLevel equals NetworkMode.MaxHackerLevel.
		if(hackerLevel == NetworkMode.MaxHackerLevel)
		{
			Debug.LogWarning("ERR! max level is 5. can not rise player level!");
			return;
		}
		hackerLevel++;
		electricParticle.Play();
		transparentLargeButton.enabled = true;
		// Steps are invoked by method name, so renaming a step breaks the chain silently. From
		// LevelUp the timing is: circles rotate at 1 s, turn off at 4 s, pyramid level-up at 5 s,
		// meter update, new circles and text at 6 s.
		Invoke("RotateCircles", 1f);
	}

	void RotateCircles()
	{
		for(int i=0; i<circles.Length; i++)
		{
			circles[i].Play();
		}
		Invoke("TuenOffCircles", 3f);
	}

	void TuenOffCircles()
	{
		for(int i=0;i<circles.Length;i++)
		{
			circles[i].TurnOff();
		}
		TuenOnPyramid();
	}

	void TuenOnPyramid()
	{
		levelTitle.gameObject.SetActive(false);
		levelNumber.gameObject.SetActive(false);
		// For a rise to level 3, pyramids from index 2 on are reset with SetInit(false), and
		// LvlUpOnPyramid later plays index 2.
		for(int i=hackerLevel-1;i<pyramids.Length;i++)
			pyramids[i].SetInit(false);
		for (int i=0; i<pyramids.Length;i++)
			pyramids[i].TurnOn();

		Invoke("LvlUpOnPyramid", 1);
	}

	void LvlUpOnPyramid()
	{
		pyramids[hackerLevel-1].LvlUp();
		Invoke("TuenOffPyramid", 1);
	}

	void TuenOffPyramid()
	{
		meter.spriteName = "meter" + hackerLevel;
		for (int i=0; i<pyramids.Length; i++)
			pyramids[i].TurnOff();
		GenerateNewCircles();
	}

	void GenerateNewCircles()
	{
		shockwaveParticle.Play();
		for(int i=0; i<circles.Length; i++)
		{
			circles[i].TurnOnNewCircle();
		}
		TuenOnText();	
	}

	void TuenOnText()
	{
		electricParticle.Stop();
		levelTitle.gameObject.SetActive(true);
		levelTitle.TurnOn();
		levelNumber.gameObject.SetActive(true);
		levelNumber.TurnOn();
		levelNumber.GetComponent<UISprite>().spriteName = "num" + hackerLevel;
		transparentLargeButton.enabled = false;
	}
}
