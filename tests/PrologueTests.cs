using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PrologueTests : SceneTest
{
	/// <summary>The Prologue scene's objects, with one cloud prefab for PrologueMgr.Cloud3D.</summary>
	static void BuildPrologue()
	{
		for (int i = 0; i < 6; i++) Obj("BG_0" + i, null, typeof(SpriteRenderer));
		for (int i = 0; i < 2; i++) Obj("Clouds_0" + i, null);
		GameObject arrows = Obj("Arrows", null);
		for (int i = 0; i < 8; i++) Obj("Arrow_0" + i, arrows, typeof(Rigidbody2D));
		GameObject onigiri = Obj("Onigiri", null);
		for (int i = 0; i < 3; i++)
		{
			GameObject group = Obj("Onigiri_0" + i, onigiri);
			GameObject sorao = Obj("Sorao_0" + i, group);
			Obj("Sorao_0" + i + "_0", sorao);
			Obj("Sorao_0" + i + "_1", sorao);
			GameObject himari = Obj("Himari_0" + i, group);
			// Only the first group has the effect, and the third group's Himari has no children.
			if (i == 0) Obj("Effect_00", sorao);
			if (i == 2) continue;
			Obj("Himari_0" + i + "_0", himari);
			Obj("Himari_0" + i + "_1", himari);
		}
		GameObject run = Obj("SoraoRun", null);
		for (int i = 0; i < 6; i++) Obj("SoraoRun_0" + i, run);
		Obj("Forest", null, typeof(SpriteRenderer));
		for (int i = 0; i < 2; i++) Obj("Himari_03_" + i, null, typeof(SpriteRenderer));
		Obj("PrefabClouds", null);
		GameObject cloud = EngineLoop.Prefab("Cloud3D");
		cloud.AddComponent<SpriteRenderer>();
		// A single prefab in Cloud3D. The cloud test reads at least 61 clouds under BG_03 after
		// one frame.
		Obj("PrologueMgr", null, typeof(PrologueMgr)).GetComponent<PrologueMgr>().Cloud3D = new[] { cloud };
	}

	[Fact]
	public void PlaysToTheEndThenSavesTheFirstPlayDoneAndGoesToTheMap()
	{
		Load("Prologue", BuildPrologue);
		EngineLoop.Step(30);
		// On a first play neither a tap nor Escape skips the prologue.
		Tap(Vector3.zero);
		Press(KeyCode.Escape);
		EngineLoop.Step(10);
		Assert.Equal("Prologue", SceneManager.GetActiveScene().name);

		// Played out, it ends on the Map and writes Is1stPlay as 0 to the file.
		StepUntilScene("Map", 800);
		Assert.False(SaveDataMgr.Instance.Is1stPlay);
		PlayerPrefs.Folder = PlayerPrefs.Folder; // read back from the file
		Assert.Equal(0, PlayerPrefs.GetInt("Is1stPlay", 1));
	}

	[Fact]
	public void AFarCloudIsShownOnceTheFallingCameraComesWithinRange()
	{
		Load("Prologue", BuildPrologue);
		Transform clouds = GameObject.Find("BG_03").transform;
		EngineLoop.Step();
		// Cloud 60 floats at height 700: out of range of the camera (1002.5) when the fall
		// starts at 13.5 s, within it from about 16.75 s.
		GameObject cloud = clouds.Cast<Transform>().ElementAt(60).gameObject;
		while (Time.time < 14f) EngineLoop.Step();
		Assert.False(cloud.activeSelf);
		while (Time.time < 19f) EngineLoop.Step();
		Assert.True(cloud.activeSelf);
	}

	[Fact]
	public void OnceTheFirstPlayIsDoneATapSkipsBackToTheSceneItCameFrom()
	{
		Load("Setting", () => { });
		// Marked done before entering, so a tap skips and SceneMgr returns to Setting as the
		// previous scene.
		SaveDataMgr.Instance.set1stPlayDone();
		EngineLoop.SceneBuilder = name => { if (name == "Prologue") BuildPrologue(); };
		SceneMgr.Instance.transitScene("Prologue", false, true);
		StepUntilScene("Prologue");
		EngineLoop.Step(10);
		Tap(Vector3.zero);
		StepUntilScene("Setting", 10);
	}
}
