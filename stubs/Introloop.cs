// Stand-in for Introloop (IntroloopAudio, IntroloopPlayer; global namespace): only the members
// src/SoundMgr.cs calls. No sound is made. The player records the track it was given, whether it is
// playing and the volume applied from the track's Volume, so the host can read them; a fade-out
// stops it at its end. A null IntroloopAudio is accepted everywhere and never counts as playing.
using UnityEngine;

// A BGM asset, loaded by Resources.Load<IntroloopAudio>(path).
public class IntroloopAudio : UnityEngine.Object
{
	// Track volume 0..1; the player applies it at Play and at ApplyVolumeSettingToAllTracks.
	public float Volume { get; set; } = 1.0f;
}

// The BGM player: one instance, created on first use on its own GameObject kept across scene loads.
// A fade started by StopFade advances in Update by unscaled time, so it also runs while the game is paused.
public class IntroloopPlayer : MonoBehaviour
{
	private static IntroloopPlayer instance;

	public static IntroloopPlayer Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("IntroloopPlayer");
				UnityEngine.Object.DontDestroyOnLoad(go);
				instance = go.AddComponent<IntroloopPlayer>();
			}
			return instance;
		}
	}

	// Host side: what the player holds.
	public IntroloopAudio CurrentAudio { get; private set; }
	public bool IsPlaying { get; private set; }
	public float AppliedVolume { get; private set; } = 1.0f;
	private bool isFading;
	private float fadeDuration;
	private float fadeElapsed;

	public void Play(IntroloopAudio audio)
	{
		CurrentAudio = audio;
		IsPlaying = audio != null;
		isFading = false;
		fadeElapsed = 0f;
		fadeDuration = 0f;
		ApplyVolumeSettingToAllTracks();
	}

	// Stops at once. CurrentAudio still names the last track given.
	public void Stop()
	{
		IsPlaying = false;
		isFading = false;
		fadeElapsed = 0f;
		fadeDuration = 0f;
	}

	// Fades the playing track out over this many seconds, then stops; 0 or less stops at once.
	public void StopFade(float seconds)
	{
		if (!IsPlaying)
			return;
		if (!(seconds > 0f))
		{
			Stop();
			return;
		}
		isFading = true;
		fadeElapsed = 0f;
		fadeDuration = seconds;
	}

	// Applies the current track's Volume; with no track the last applied volume stays.
	public void ApplyVolumeSettingToAllTracks()
	{
		if (CurrentAudio != null)
			AppliedVolume = CurrentAudio.Volume;
	}

	void Update()
	{
		if (!isFading)
			return;
		fadeElapsed += Time.unscaledDeltaTime;
		if (fadeElapsed >= fadeDuration)
			Stop();
	}
}
