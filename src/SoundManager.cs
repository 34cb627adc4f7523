using System;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
	public AudioSource efxSource;
	public AudioSource musicSource;

	public AudioClip introMusic;
	public AudioClip pickupCoinSound;
	public AudioClip powerUpSound;
	public AudioClip explosionSound; 
	public AudioClip engineStartSound;
	public AudioClip machineGunSound;
	public AudioClip machineGunLoopSound;
	public AudioClip missileLaunchSound;
	public AudioClip bulletHitSound;
	public AudioClip uhohSound;
	public AudioClip countSound;
	public AudioClip buttonClickSound;
	public AudioClip buttonMoveSound;
	public AudioClip unlockSound;
	public AudioClip jumpSound;
	public AudioClip shakeSound;
	public AudioClip popSound;
	public AudioClip punchSound;
	public AudioClip fireworksSound;
	public AudioClip tickSound;
	public AudioClip tockSound;
	public AudioClip pickupPowerupBombSound;
	public AudioClip crashWoodSound;
	public AudioClip highscoreApplauseSound;

	public void PlaySfx(AudioClip clip)
	{
		// Check if sound is not muted
		if (PlayerPrefs.GetInt (Constants.PrefKeyMusic, 1) == 0)
			return;
		
		// Play clip
		efxSource.PlayOneShot(clip);
	}

	public void PlayRandomizeSfx(params AudioClip[] clips)
	{
		// Check if sound is not muted
		if (PlayerPrefs.GetInt (Constants.PrefKeyMusic, 1) == 0)
			return;
		
		var randomIndex = UnityEngine.Random.Range(0, clips.Length);
		efxSource.PlayOneShot(clips[randomIndex]);
	}

	// Play looping background music
	public void PlayBackgroundMusic(AudioClip clip)
	{
		// Set music source to the new clip
		musicSource.clip = clip;

		// Check if background music is not muted
		if (PlayerPrefs.GetInt (Constants.PrefKeyMusic, 1) == 0)
			return;
		
		musicSource.loop = true;
		musicSource.Play();
	}

	// Resume looping background music
	public void ResumeBackgroundMusic()
	{
		musicSource.loop = true;
		// Play only if there is a clip and background music is not muted
		if (musicSource.clip != null && PlayerPrefs.GetInt (Constants.PrefKeyMusic, 1) == 1)
			musicSource.Play ();
	}

	// Stop looping background music
	public void StopBackgroundMusic()
	{
		if (musicSource.isPlaying)
			musicSource.Stop();
	}

	// Play a clip at a specific point with distance-fading
	public void PlayClipAtPosition(AudioClip clip, Vector3 pos, float minHearingDistance, float maxHearingDistance)
	{
		// Check if sound is not muted
		if (PlayerPrefs.GetInt (Constants.PrefKeyMusic, 1) == 0)
			return;
		
		float distance = Vector3.Distance(GameObject.FindGameObjectWithTag("Player").transform.position, pos);
		if (distance < minHearingDistance)
			distance = minHearingDistance;
		else if (distance > maxHearingDistance)
			distance = maxHearingDistance;
		float lerpVal = (maxHearingDistance - distance) / (maxHearingDistance - minHearingDistance);
		AudioSource.PlayClipAtPoint(clip, pos, lerpVal);
	}
}
