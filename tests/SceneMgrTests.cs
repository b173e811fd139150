/*
 * Drives SceneMgr transitions and checks the active scene afterwards. Expect steps ten frames,
 * which the fade test shows covers a fade-out plus a fade-in. Transit pairs one transition request
 * with that wait.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneMgrTests : SceneTest
{
	static void Expect(string scene)
	{
		EngineLoop.Step(10);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
	}

	static void Transit(string scene, bool interstitial)
	{
		SceneMgr.Instance.transitScene(scene, interstitial, false);
		Expect(scene);
	}

	[Fact]
	public void FadeOutLoadsTheSceneAtFullBlackAndTimeResumesAfterTheFadeIn()
	{
		Load("Title", () => { });
		SpriteRenderer overlay = GameObject.Find("SceneMgr").GetComponent<SpriteRenderer>();
		SceneMgr.Instance.transitScene("Map", false, false);
		// The second request arrives while the first fade is running and is dropped, so the scene
		// that loads is Map, not Shop.
		SceneMgr.Instance.transitScene("Shop", false, false);
		var alphas = new List<float>();
		var scenes = new List<string>();
		for (int i = 0; i < 10; i++)
		{
			// Time stays stopped for every frame of the transition and resumes only after the
			// fade-in.
			Assert.Equal(0f, Time.timeScale);
			EngineLoop.Step();
			alphas.Add(overlay.color.a);
			scenes.Add(SceneManager.GetActiveScene().name);
		}
		// Alpha moves 0.2 per frame, out and back. The scene changes on the frame the overlay
		// reaches full black (index 4).
		Assert.Equal(new[] { 0.2f, 0.4f, 0.6f, 0.8f, 1f, 0.8f, 0.6f, 0.4f, 0.2f, 0f }, alphas);
		Assert.Equal("Title", scenes[3]);
		Assert.Equal("Map", scenes[4]);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void InterstitialIsAskedForOnlyWhenWantedAndAdsAreNotBought()
	{
		AdNetwork.Interstitial.ShownCount = 0;
		Load("Title", () => Obj("AdListener", null, typeof(ELDETEC.AdListener)));
		// These transitions ask for no interstitial, so none is shown.
		for (int i = 0; i < 3; i++) Transit("Map", false);
		Assert.Equal(0, AdNetwork.Interstitial.ShownCount);
		for (int i = 0; i < 3; i++) Transit("Map", true);
		// Three transitions that want an interstitial show only one.
		Assert.Equal(1, AdNetwork.Interstitial.ShownCount);
		// Once ads are bought, no interstitial is shown even when asked for.
		SaveDataMgr.Instance.setAdsDisable();
		for (int i = 0; i < 3; i++) Transit("Map", true);
		Assert.Equal(1, AdNetwork.Interstitial.ShownCount);
	}

	[Fact]
	public void PreviousAndLastLevelSelectScenesAreFollowed()
	{
		Load("DevLevelSelect", () => { });
		// The first loaded scene has no previous scene.
		Assert.False(SceneMgr.Instance.isExistPrevScene());
		Transit("Game", false);
		// With no Map visited yet, the level select falls back to DevLevelSelect, the scene the
		// test started in.
		SceneMgr.Instance.transitToLevelSelectScene(false, false);
		Expect("DevLevelSelect");

		Transit("Map", false);
		Transit("Game", false);
		// After Map and then Game, Map is both the previous scene and the last level select. Going
		// back from Map then returns to Game.
		Assert.Equal("Map", SceneMgr.Instance.getPrevSceneName());
		SceneMgr.Instance.transitToLevelSelectScene(false, false);
		Expect("Map");
		SceneMgr.Instance.transitToPrevScene(false, false);
		Expect("Game");
	}
}
