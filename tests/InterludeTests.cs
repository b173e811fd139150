using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class InterludeTests : SceneTest
{
	static readonly string[] Icons = { "Himari", "Exclamation", "Question", "Onpu" };

	static void Balloon(GameObject parent)
	{
		GameObject balloon = Obj("InterludeBalloon", parent);
		foreach (string icon in Icons) Obj(icon, balloon);
	}

	/// <summary>The Interlude scene's objects: the five worlds' backgrounds and companions.</summary>
	static void BuildInterlude()
	{
		for (int i = 0; i < 5; i++) Obj("Bg0" + i, null);
		GameObject sorao = Obj("Sorao", null);
		Balloon(sorao);
		for (int i = 0; i < 6; i++) Obj("SoraoRun_0" + i, sorao);
		for (int i = 0; i < 2; i++) Obj("SoraoWait_0" + i, sorao);
		GameObject fellows = Obj("Fellows", null);
		foreach (string name in new[] { "Noppo", "Mame", "Akappachi", "Umeko", "Tono" })
		{
			GameObject fellow = Obj(name, fellows);
			GameObject body = Obj("Body", fellow);
			foreach (string part in new[] { "Head", "ArmR", "ArmL", "Nose", "Tail" }) Obj(part, body);
			Obj("Attention_00", fellow);
			Balloon(fellow);
		}
		Obj("Fade", null, typeof(SpriteRenderer));
		Obj("InterludeMgr", null, typeof(InterludeMgr));
	}

	/// <summary>Goes from the scene <paramref name="from"/> to the Interlude of world worldIndex.</summary>
	void OpenFrom(string from, int worldIndex)
	{
		Load(from, () => { });
		// Runs on each scene load, and only the Interlude gets objects.
		EngineLoop.SceneBuilder = name => { if (name == "Interlude") BuildInterlude(); };
		InterludeMgr.SetWorldIndex(worldIndex);
		SceneMgr.Instance.transitScene("Interlude", false, true);
		StepUntilScene("Interlude");
		EngineLoop.Step(10); // past the fade-in, during which SceneMgr starts no transition
	}

	[Fact]
	public void FromTheMapItShowsTheWorldsCompanionCantBeSkippedAndReturnsAtItsEnd()
	{
		OpenFrom("Map", 1);
		// World 1 keeps only its own companion and background. Find returns null for the other
		// worlds' ones.
		Assert.True(GameObject.Find("Mame") != null);
		Assert.True(GameObject.Find("Noppo") == null);
		Assert.True(GameObject.Find("Bg01") != null);
		Assert.True(GameObject.Find("Bg00") == null);

		// From the Map neither a tap nor Escape skips it. It ends on its own within 450 frames.
		Tap(Vector3.zero);
		Press(KeyCode.Escape);
		EngineLoop.Step(10);
		Assert.Equal("Interlude", SceneManager.GetActiveScene().name);
		StepUntilScene("Map", 450);
	}

	[Fact]
	public void AWorldIndexPastTheLastPlaysTheLastCompanion()
	{
		// Index 9 is past world 4, so the last companion and background are used.
		OpenFrom("Map", 9);
		Assert.True(GameObject.Find("Tono") != null);
		Assert.True(GameObject.Find("Bg04") != null);
		StepUntilScene("Map", 450);
	}

	[Fact]
	public void InADebugBuildATapSkipsItEvenFromTheMap()
	{
		// Set before the scene loads, so the Interlude sees a debug build from its start.
		UnityEngine.Debug.isDebugBuild = true;
		OpenFrom("Map", 0);
		Tap(Vector3.zero);
		StepUntilScene("Map", 10);
	}

	[Fact]
	public void WithNoSceneBeforeItEscapeSkipsToTheSettingScene()
	{
		InterludeMgr.SetWorldIndex(4);
		// Loaded directly, so SceneMgr has no previous scene and Escape goes to Setting instead.
		Load("Interlude", BuildInterlude);
		EngineLoop.Step(30);
		Input.SetKey(KeyCode.Escape, true);
		StepUntilScene("Setting", 10);
	}
}
