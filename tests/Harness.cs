using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The scripts share static state (singletons, Common.Static, Config.Language).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the engine's part for a test: a fresh engine, PlayerPrefs in a folder of the test's own,
/// and the objects that a scene of the game holds, created as the engine does on a scene load.
/// </summary>
public abstract class SceneTest : IDisposable
{
	readonly string prefsFolder = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));

	protected SceneTest()
	{
		EngineLoop.Reset();
		EngineLoop.SceneBuilder = null;
		PlayerPrefs.Folder = prefsFolder;
		UnityEngine.Debug.isDebugBuild = false;
		Application.platform = RuntimePlatform.Android;
		ELDETEC.Config.ChangeLanguage(SystemLanguage.English);
		Common.Static.SelectedLevelNo = 1;
		Common.Static.GivenReward = Common.Const.Reward.None;
		// A new launch: the store, the ad network and the network as the app first finds them.
		UnityPurchasing.Reset();
		foreach (string field in new[] { "storeController", "storeExtensionProvider" })
			typeof(Purchaser).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		AdNetwork.RewardedVideo.ShownCount = 0;
		AdNetwork.RewardedVideo.WatchToEnd = true;
		AdNetwork.Interstitial.ShownCount = 0;
		AdNetwork.Banner.IsShown = false;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		if (Directory.Exists(prefsFolder)) Directory.Delete(prefsFolder, true);
	}

	/// <summary>A new object, under parent when given, with the components named.</summary>
	protected static GameObject Obj(string name, GameObject parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>An object with a UI Text, under parent.</summary>
	protected static UnityEngine.UI.Text Text(string name, GameObject parent, string text = "")
	{
		var t = Obj(name, parent, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
		t.text = text;
		return t;
	}

	/// <summary>The object at path under root ("A/B"), made where missing, with the components named.</summary>
	protected static GameObject Child(GameObject root, string path, params Type[] components)
	{
		foreach (string name in path.Split('/'))
		{
			Transform child = root.transform.Find(name);
			root = child != null ? child.gameObject : Obj(name, root);
		}
		foreach (Type t in components) root.AddComponent(t);
		return root;
	}

	/// <summary>The scenes' dialog, inactive: DialogMgr with its panels and every child that it looks up.</summary>
	protected static DialogMgr DialogObjects()
	{
		GameObject root = Obj("DialogMgr", null);
		root.SetActive(false);
		DialogMgr dialog = root.AddComponent<DialogMgr>();
		foreach (string panel in new[] { "LvInfoPanel", "Alt1Panel", "ImgPanel", "RetryPanel", "NoStaminaPanel" })
			typeof(DialogMgr).GetField(panel).SetValue(dialog, Obj(panel, root));
		foreach (string path in new[] { "LvInfoPanel/WorldText", "LvInfoPanel/LevelText", "LvInfoPanel/DevLevelNameText",
			"LvInfoPanel/Video/RewardText", "Alt1Panel/Text", "Alt1Panel/Alt1Button/Content/Text", "Alt1Panel/LoginBonus/Text",
			"ImgPanel/Text", "ImgPanel/ImgButton/Content/Text", "RetryPanel/Text", "NoStaminaPanel/Text" })
			Child(root, path, typeof(UnityEngine.UI.Text));
		foreach (string path in new[] { "LvInfoPanel/Stars/Star_00/Star_01", "LvInfoPanel/Stars/Star_10/Star_11",
			"LvInfoPanel/Stars/Star_20/Star_21", "LvInfoPanel/Video/VideoButton", "LvInfoPanel/LvInfoPlayButton",
			"RetryPanel/VideoButton", "NoStaminaPanel/VideoButton", "NoStaminaPanel/NoStaminaOkButton" })
			Child(root, path);
		Child(root, "ImgPanel/Image", typeof(UnityEngine.UI.Image));
		return dialog;
	}

	/// <summary>Loads a scene whose objects build makes, with the boot objects in it when the
	/// game has not started yet.</summary>
	protected static void Load(string scene, Action build)
	{
		EngineLoop.LoadScene(scene, () =>
		{
			if (UnityEngine.Object.FindObjectOfType<SingletonMgr>() == null) Program.BootObjects();
			build();
		});
	}

	/// <summary>Steps frames until the active scene is <paramref name="scene"/>; fails after max frames.</summary>
	protected static void StepUntilScene(string scene, int max = 300)
	{
		for (int i = 0; i < max && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != scene; i++) EngineLoop.Step();
		Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	/// <summary>A key held for one frame, then let go.</summary>
	protected static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineLoop.Step();
		Input.SetKey(key, false);
	}

	/// <summary>A tap: the mouse goes down for a frame, then up.</summary>
	protected static void Tap(Vector3 at)
	{
		Input.SetMousePosition(at);
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}
}
