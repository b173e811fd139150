// The engine's part on launch, on the stand-in engine in stubs/: the first scene (Title) with the
// persistent managers, its frames, and one tap on the screen. The scenes after the first are the
// engine's content and are not in the repository, so each scene that the game loads is printed
// with what the save data holds. Save data: the folder given as the first argument, else ./save.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	static GameObject Obj(string name, GameObject parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>The persistent managers of the first scene: SingletonMgr and its children.</summary>
	public static void BootObjects()
	{
		GameObject mgr = Obj("SingletonMgr", null);
		Obj("ConfigMgr", mgr, typeof(ConfigMgr));
		Obj("SaveDataMgr", mgr, typeof(SaveDataMgr));
		Obj("SceneMgr", mgr, typeof(SpriteRenderer), typeof(SceneMgr));
		Obj("SoundMgr", mgr, typeof(SoundMgr));
		Obj("Purchaser", mgr, typeof(Purchaser));
		mgr.AddComponent<SingletonMgr>();
	}

	public static void Main(string[] args)
	{
		PlayerPrefs.Folder = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
		EngineLoop.SceneBuilder = name => Console.WriteLine("Scene loaded: " + name);

		EngineLoop.LoadScene("Title", () =>
		{
			BootObjects();
			Obj("Logo_Jp", null, typeof(UnityEngine.UI.Image));
			Obj("Logo_En", null, typeof(UnityEngine.UI.Image));
			Obj("InstText", null, typeof(UnityEngine.UI.Text));
			Obj("TitleMgr", null, typeof(TitleMgr));
			Obj("TitleSeq", null, typeof(TitleSeq));
		});
		Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + " (save data in " + PlayerPrefs.Folder + ")");
		PrintSaveData();

		EngineLoop.Step(30);
		Console.WriteLine("Tap");
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		for (int i = 0; i < 60 && SceneManager.GetActiveScene().name == "Title"; i++) EngineLoop.Step();
		EngineLoop.Step(10);
		PrintSaveData();
	}

	static void PrintSaveData()
	{
		SaveDataMgr save = SaveDataMgr.Instance;
		Console.WriteLine("Save data: first play " + (save.Is1stPlay ? "ahead" : "done") + ", coins " + save.CoinNum
			+ ", stamina " + save.getStaminaNum() + ", stars " + save.calcTotalStarNum()
			+ ", level 1 " + save.getLevelState(Common.Const.cLevelName[1]));
	}
}
