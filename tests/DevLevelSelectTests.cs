/*
 * Runs the development level-select scene against two level files and a prepared save state. It
 * checks the list's buttons, choosing a level to play, the add buttons that change save values and
 * their shown texts, and the all-clear, all-close and reset buttons. The constructor writes each
 * level file only where none exists and records it, and Dispose deletes just those. It also
 * removes the Levels folder when this test made it and it is left empty. BuildScene serves both
 * the first Load and the SceneBuilder hook, so every later load of DevLevelSelect gets the same
 * objects, with seq set to the newest sequence.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DevLevelSelectTests : SceneTest
{
	static readonly string levels = Path.Combine(Resources.Root, "Levels");
	readonly List<string> written = new List<string>();
	/// <summary>
	/// Field initializers run before the constructor body, so this records whether the folder
	/// existed before CreateDirectory made it.
	/// </summary>
	readonly bool folderMade = !Directory.Exists(levels);
	DevLevelSelectSeq seq;

	/// <summary>Two level files, written where the build ships none of that name.</summary>
	public DevLevelSelectTests()
	{
		Directory.CreateDirectory(levels);
		foreach (string name in new[] { "level_0020.tmx.xml", "test00.tmx.xml" })
		{
			string file = Path.Combine(levels, name);
			// An existing file is kept as it is and left off the list, so Dispose never deletes a
			// level this test did not write.
			if (File.Exists(file)) continue;
			File.WriteAllText(file, "<map version=\"1.0\" width=\"1\" height=\"1\"/>");
			written.Add(file);
		}
	}

	public override void Dispose()
	{
		// Field initializers run before the constructor body, so this records whether the folder
		// existed before CreateDirectory made it.
		base.Dispose();
		foreach (string file in written) File.Delete(file);
		// Directory.Delete without its recursive flag throws on a folder that still has entries;
		// the emptiness check also leaves anything else put there in place.
		if (folderMade && !Directory.EnumerateFileSystemEntries(levels).Any()) Directory.Delete(levels);
	}

	void BuildScene()
	{
		// Template for the list: Button finds the level buttons under LevelButtonPanel/Content by
		// the text of their Name child, so the sequence is expected to place one such button there
		// per level file.
		GameObject button = EngineLoop.Prefab("LevelButton");
		button.AddComponent<DevLevelButton>();
		Text("Name", button);
		Text("State", button);
		seq = Obj("LevelSelectSeq", null, typeof(DevLevelSelectSeq)).GetComponent<DevLevelSelectSeq>();
		seq.mLevelButton = button;
		Obj("Content", Obj("LevelButtonPanel", null));
		foreach (string name in new[] { "BulletNum", "HeartNum", "ChargeSpeed", "CoinNum", "StaminaNum" }) Text(name, null);
	}

	void OpenDevLevelSelect()
	{
		Load("Title", () => { });
		// Set before the select scene loads, so level_0020's button is expected to show "(
		// Cleared2 )".
		SaveDataMgr.Instance.setLevelState("level_0020", Common.Const.LevelState.Cleared2);
		EngineLoop.SceneBuilder = name => { if (name == "DevLevelSelect") BuildScene(); };
		Load("DevLevelSelect", BuildScene);
		// One frame lets the scene's components run before a test reads the list.
		EngineLoop.Step();
	}

	static GameObject Button(string level)
	{
		// Single throws unless exactly one button carries the level's name, so a level that is
		// missing or listed twice fails the test.
		return GameObject.Find("LevelButtonPanel/Content").transform.Cast<Transform>()
			.Select(t => t.gameObject).Single(b => b.transform.Find("Name").GetComponent<Text>().text == level);
	}

	static string State(string level) { return Button(level).transform.Find("State").GetComponent<Text>().text; }
	static string Shown(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

	static void Choose(string level)
	{
		GameObject button = Button(level);
		// The click is the handler call itself, given the button's Name child.
		button.GetComponent<DevLevelButton>().onClickLevelButton(button.transform.Find("Name").gameObject);
	}

	[Fact]
	public void LevelChosenFromTheListIsPlayed()
	{
		OpenDevLevelSelect();
		Assert.Equal("( Cleared2 )", State("level_0020"));

		Choose("level_0020");
		StepUntilScene("Game");
		// The Game scene is reached, and the chosen file is expected to give level number 2.
		Assert.Equal(2, Common.Static.SelectedLevelNo);
	}

	[Fact]
	public void AddButtonsChangeTheSaveDataAndTheValuesShown()
	{
		OpenDevLevelSelect();
		Assert.Equal("60", Shown("ChargeSpeed"));
		// One level raises the shown speed from 60 to 70, and after an add of 100 levels the saved
		// speed is expected to be exactly 100.
		seq.devAddPlayerBulletChargeSpeedLv(1);
		Assert.Equal("70", Shown("ChargeSpeed"));
		seq.devAddPlayerBulletChargeSpeedLv(100);
		Assert.Equal(100, SaveDataMgr.Instance.PlayerBulletChargeSpeed);

		seq.devAddCoinNum(300);
		seq.devAddPlayerHeartNumLv(1);
		seq.devAddPlayerBulletNumLv(2);
		seq.devDecStamina();
		Assert.Equal("300", Shown("CoinNum"));
		Assert.Equal("3", Shown("HeartNum"));
		Assert.Equal("3", Shown("BulletNum"));
		// One decrement is expected to leave 4 at the start of the stamina text, followed by more
		// text in brackets.
		Assert.StartsWith("4 [", Shown("StaminaNum"));

		seq.devSave();
		// PlayerPrefs is read only after devSave, which is expected to have written the coin count
		// of 300.
		Assert.Equal(300, PlayerPrefs.GetInt("CoinNum"));
	}

	[Fact]
	public void AllClearAllCloseAndResetSaveAndRefreshTheList()
	{
		OpenDevLevelSelect();
		seq.devAllClearButton();
		// Twenty frames pass before the list is read again, time for the refresh that these
		// buttons start.
		EngineLoop.Step(20);
		Assert.Equal("( Cleared3 )", State("test00"));
		Assert.Equal(1, PlayerPrefs.GetInt("IsShopOpen"));

		seq.devAllCloseButton();
		EngineLoop.Step(20);
		Assert.Equal("( Closed )", State("level_0020"));
		// The default of -1 tells a missing key from a stored 0, so the level's state must have
		// been written as 0.
		Assert.Equal(0, PlayerPrefs.GetInt("level_0020", -1));

		seq.devAddCoinNum(50);
		seq.devReset();
		EngineLoop.Step(20);
		Assert.Equal("0", Shown("CoinNum"));
		Assert.Equal(0, PlayerPrefs.GetInt("CoinNum", -1));
	}
}
