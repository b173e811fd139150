/*
 * Checks SoundMgr's SE channels and BGM playback against master volumes written to PlayerPrefs
 * before Title loads.
 */
using Common;
using UnityEngine;
using Xunit;

public class SoundTests : SceneTest
{
	[Fact]
	public void SeTakesAFreeChannelWithTheMasterVolumeAndABusySetSkipsTheSound()
	{
		PlayerPrefs.SetFloat("SeMasterVolume", 0.5f);
		Load("Title", () => { });
		AudioSource[] channels = GameObject.Find("SoundMgr").GetComponents<AudioSource>();
		AudioSource played = SoundMgr.Instance.playSE(Const.SE.DialogOpen, 0.8f);
		// Master 0.5 times requested 0.8 gives 0.4.
		Assert.Equal(0.4f, played.volume, 4);
		Assert.Single(played.Played);

		played.Play();
		SoundMgr.Instance.SeMasterVolume = 0.25f;
		// Changing the master volume reapplies it to a playing channel: 0.25 × 0.8 = 0.2.
		Assert.Equal(0.2f, played.volume, 4);
		Assert.Equal(0.2f, SoundMgr.Instance.playSE(Const.SE.DialogClick, 0.8f).volume, 4);

		foreach (AudioSource channel in channels) channel.Play();
		// With every channel playing there is no free channel, so the sound is skipped and null is
		// returned.
		Assert.Null(SoundMgr.Instance.playSE(Const.SE.DialogOpen));
		SoundMgr.Instance.stopSEAll();
		// After stopSEAll the first channel is free again.
		Assert.Same(channels[0], SoundMgr.Instance.playSE(Const.SE.DialogOpen));
	}

	[Fact]
	public void BgmPlaysAtTheSavedMasterVolumeAndTheSceneChangeFadesItOut()
	{
		PlayerPrefs.SetFloat("BgmMasterVolume", 0.3f);
		Load("Title", () => { });
		SoundMgr.Instance.playBgm(Const.BGM.Map);
		IntroloopPlayer player = IntroloopPlayer.Instance;
		Assert.True(player.IsPlaying);
		Assert.Equal("Sorao_FL4_2_title", player.CurrentAudio.name);
		Assert.Equal(0.3f, player.AppliedVolume);
		// The new BGM master volume is applied at once to the playing track.
		SoundMgr.Instance.BgmMasterVolume = 0.6f;
		Assert.Equal(0.6f, player.AppliedVolume);

		// The third argument fades the BGM out. isBgmPlaying turns false at once, while the player
		// keeps sounding for a few frames.
		SceneMgr.Instance.transitScene("Map", false, true);
		Assert.False(SoundMgr.Instance.isBgmPlaying());
		EngineLoop.Step(4);
		Assert.True(player.IsPlaying);
		EngineLoop.Step(2);
		Assert.False(player.IsPlaying);

		SoundMgr.Instance.playBgm(Const.BGM.Game);
		Assert.Equal("Sorao_FL4_3_ingame", player.CurrentAudio.name);
		SoundMgr.Instance.stopBgm(0);
		Assert.False(player.IsPlaying);
	}
}
