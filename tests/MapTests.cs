using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests : SceneTest
{
	DialogMgr dialog;

	/// <summary>The Map scene's objects: 21 level circles, the gate to world 1 behind level 20, the
	/// background, the player marker, the shop button, the coin and stamina UI and the dialogs.</summary>
	void BuildMap(int needStarNum)
	{
		// Tagged so that Camera.main, which TapAt uses, finds it.
		Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";
		GameObject circles = Obj("MapCircle", null);
		for (int no = 1; no <= 21; no++)
		{
			GameObject c = Obj("MapCircle_" + no, circles, typeof(CircleCollider2D), typeof(Animator), typeof(MapCircle));
			// Five circles per row, two units apart: circle 1 is at (-2, -4) and circle 21 at (-2,
			// 4).
			c.transform.position = new Vector3((no % 5) * 2 - 4, (no / 5) * 2 - 4, 0);
			Child(c, "Num", typeof(TextMesh));
			c.GetComponent<MapCircle>().LevelNo = no;
		}
		GameObject gate = Child(Obj("Gate", null), "Gate_0", typeof(BoxCollider2D), typeof(Animator));
		// At (6, 4) the gate lies outside the circle grid, so a tap on it hits no circle.
		gate.transform.position = new Vector3(6, 4, 0);
		Child(gate, "Num", typeof(TextMesh));
		Child(gate, "Balloon_00");
		Gate g = gate.AddComponent<Gate>();
		g.LockingLevelNo = 20;
		g.UnlockedWorldIndex = 1;
		g.NeedStarNum = needStarNum;
		Obj("MapBG", null, typeof(MapBG));
		Child(Obj("Player", null, typeof(MapPlayer)), "PlayerSprite", typeof(Animator));
		Child(Obj("ShopButton", null), "ShopBalloon", typeof(ShopBalloon)).SetActive(false);
		Child(Obj("BackButtonCanvas", null), "Button");
		GameObject coin = Obj("UICoin", null, typeof(UICoin));
		foreach (string t in new[] { "CoinNum", "CoinNumS" }) Text(t, coin);
		GameObject stamina = Obj("UIStamina", null, typeof(UIStamina));
		foreach (string t in new[] { "StaminaNum", "StaminaNumS", "StaminaRecoveryTime", "StaminaRecoveryTimeS" }) Text(t, stamina);
		Child(stamina, "Image", typeof(Image));

		dialog = DialogObjects();
		Obj("MapMgr", null).AddComponent<MapMgr>().mDialogMgr = dialog.gameObject;
	}

	/// <summary>Starts the game on a blank Title, lets prepare set the save data, then goes to the Map.</summary>
	void EnterMap(Action prepare, int needStarNum = 60)
	{
		// With an AdListener present the rewarded video can count as available, which the
		// no-stamina test needs.
		Load("Title", () => Obj("AdListener", null, typeof(ELDETEC.AdListener)));
		if (prepare != null) prepare();
		EngineLoop.SceneBuilder = name => { if (name == "Map") BuildMap(needStarNum); };
		SceneMgr.Instance.transitScene("Map", false, false);
		StepUntilScene("Map");
		// SceneMgr fades in over five frames after the load, so six frames let the fade finish
		// before any tap.
		EngineLoop.Step(6);
	}

	static void TapAt(string name)
	{
		Tap(Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position));
	}

	static string TextOf(GameObject panel, string path)
	{
		return panel.transform.Find(path).GetComponent<Text>().text;
	}

	/// <summary>Steps until the dialog is shown; fails after 60 frames.</summary>
	void StepUntilDialog()
	{
		// Capped at 60 frames so a dialog that never opens fails the assert instead of hanging.
		for (int i = 0; i < 60 && !dialog.gameObject.activeSelf; i++) EngineLoop.Step();
		Assert.True(dialog.gameObject.activeSelf);
	}

	/// <summary>The save data of a player who won't get the login bonus now.</summary>
	static void NoLoginBonus()
	{
		// Moving the next login bonus time ahead makes the bonus unavailable, so no login dialog
		// covers the map.
		SaveDataMgr.Instance.updateNextLoginBonusTime();
	}

	/// <summary>Levels 1 to 20 cleared with three stars each: 60 stars, world 0 done.</summary>
	static void FirstWorldCleared()
	{
		NoLoginBonus();
		SaveDataMgr.Instance.openShop();
		// Twenty levels at three stars make 60 stars, exactly what the default gate needs. Needing
		// 61 keeps the gate shut.
		for (int no = 1; no <= 20; no++) SaveDataMgr.Instance.setLevelState(Common.Const.cLevelName[no], Common.Const.LevelState.Cleared3);
	}

	static void PressEscape()
	{
		Press(KeyCode.Escape);
		EngineLoop.Step(2);
	}

	[Fact]
	public void ChoosingALevelAndPlayingItSpendsStaminaAndLoadsTheGame()
	{
		EnterMap(NoLoginBonus);
		TapAt("MapCircle_1");
		StepUntilDialog();
		Assert.True(dialog.LvInfoPanel.activeSelf);
		Assert.Equal("Level 1", TextOf(dialog.LvInfoPanel, "LevelText"));

		dialog.onClickLvInfoPlay();
		StepUntilScene("Game");
		Assert.Equal(Common.Const.cStaminaMax - 1, SaveDataMgr.Instance.getStaminaNum());
		Assert.Equal(1, Common.Static.SelectedLevelNo);
		Assert.True(PlayerPrefs.HasKey("NextStaminaFullTime"));
	}

	[Fact]
	public void TheLoginBonusGivesTheCoinsOfItsCountAndIsNotDueAgainUntilItsTime()
	{
		// Count 3 pays 50 coins and is raised to 4 when claimed.
		EnterMap(() => SaveDataMgr.Instance.LoginBonusCount = 3);
		StepUntilDialog();
		Assert.Equal("×50", TextOf(dialog.Alt1Panel, "LoginBonus/Text"));
		dialog.onClickAlt1C();
		EngineLoop.Step(10);
		Assert.Equal(50, SaveDataMgr.Instance.CoinNum);
		Assert.Equal("50", GameObject.Find("CoinNum").GetComponent<Text>().text);
		Assert.Equal(4, PlayerPrefs.GetInt("LoginBonusCount"));

		SceneMgr.Instance.transitScene("Map", false, false);
		StepUntilScene("Map");
		// Re-entering the map shows no dialog for 30 frames, since the bonus is not due again.
		EngineLoop.Step(30);
		Assert.False(dialog.gameObject.activeSelf);
	}

	[Fact]
	public void AGateOpensItsWorldWithEnoughStarsAndTheMapShowsItAfterTheInterlude()
	{
		EnterMap(FirstWorldCleared, 60);
		// With world 1 still closed, the player waits one unit right of and one below the gate, at
		// (7, 3).
		Assert.Equal(GameObject.Find("Gate_0").transform.position + new Vector3(1, -1, 0), GameObject.Find("Player").transform.position);
		TapAt("Gate_0");
		StepUntilScene("Interlude");
		Assert.Equal(1, PlayerPrefs.GetInt("OpenedWorldIndex"));
		EngineLoop.Step(6);

		SceneMgr.Instance.transitScene("Map", false, false);
		StepUntilScene("Map");
		StepUntilDialog();
		Assert.Equal("The next world is open!", TextOf(dialog.ImgPanel, "Text"));
		// Once world 1 is open the player stands on level 21.
		Assert.Equal(GameObject.Find("MapCircle_21").transform.position, GameObject.Find("Player").transform.position);
		dialog.onClickImg();
		EngineLoop.Step(10);

		// A swipe down scrolls the background to world 1.
		Input.SetMousePosition(new Vector3(500, 300, 0));
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMousePosition(new Vector3(500, 100, 0));
		EngineLoop.Step(2);
		Input.SetMouseButton(0, false);
		EngineLoop.Step(100);
		Assert.Equal(-14f, GameObject.Find("MapBG").transform.position.y);
	}

	[Fact]
	public void AGateWithTooFewStarsSaysItsWorldCantOpen()
	{
		EnterMap(FirstWorldCleared, 61);
		TapAt("Gate_0");
		StepUntilDialog();
		Assert.Equal("Not enough stars to open this world", TextOf(dialog.Alt1Panel, "Text"));
		Assert.Equal(0, SaveDataMgr.Instance.OpenedWorldIndex);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TapsOnAGateThatCantOpenQueueOneDialogAndALevelTapStillOpensItsDialog()
	{
		EnterMap(FirstWorldCleared, 61);
		// Repeated taps on the shut gate must not pile up dialogs. After the final answer the
		// dialog stays closed and a level tap still opens its own.
		for (int tap = 0; tap < 3; tap++) TapAt("Gate_0");
		for (int answer = 0; answer < 3; answer++)
		{
			StepUntilDialog();
			dialog.onClickAlt1C();
			// Waits at most 60 frames for the dialog to close.
			for (int i = 0; i < 60 && dialog.gameObject.activeSelf; i++) EngineLoop.Step();
			TapAt("Gate_0");
			TapAt("Gate_0");
		}
		StepUntilDialog();
		dialog.onClickAlt1C();
		EngineLoop.Step(30);
		Assert.False(dialog.gameObject.activeSelf);
		TapAt("MapCircle_1");
		StepUntilDialog();
		Assert.True(dialog.LvInfoPanel.activeSelf);
	}

	[Fact]
	public void WithNoStaminaTheRewardedVideoGivesAStamina()
	{
		EnterMap(() =>
		{
			NoLoginBonus();
			// Spending cStaminaMax stamina leaves none.
			for (int i = 0; i < Common.Const.cStaminaMax; i++) SaveDataMgr.Instance.decStamina();
		});
		GameObject stamina = GameObject.Find("UIStamina");
		Assert.Equal("0", TextOf(stamina, "StaminaNum"));
		// Either minute is accepted, so the check holds if a minute ticks over while stepping.
		Assert.Matches(@"^\[1[45]:\d\d\]$", TextOf(stamina, "StaminaRecoveryTime"));
		TapAt("MapCircle_1");
		StepUntilDialog();
		Assert.Equal("Not enough stamina", TextOf(dialog.NoStaminaPanel, "Text"));
		dialog.onClickVideo();
		// The video's stamina shows at once, and its own dialog follows.
		EngineLoop.Step(2);
		Assert.Equal("1", TextOf(stamina, "StaminaNum"));

		StepUntilDialog();
		Assert.Equal("Stamina restored", TextOf(dialog.NoStaminaPanel, "Text"));
		dialog.onClickNoStaminaOk();
		EngineLoop.Step(10);
		TapAt("MapCircle_1");
		StepUntilDialog();
		Assert.True(dialog.LvInfoPanel.activeSelf);
	}

	[Fact]
	public void ThePauseDialogClosesBackToTheMapOrGoesToTheTitle()
	{
		EnterMap(NoLoginBonus);
		// The first Escape asks about going back to the title, and the second closes that dialog.
		PressEscape();
		Assert.Equal("Back to the title?", TextOf(dialog.Alt1Panel, "Text"));
		PressEscape();
		Assert.False(dialog.gameObject.activeSelf);
		TapAt("MapCircle_1");
		StepUntilDialog();
		Assert.True(dialog.LvInfoPanel.activeSelf);
		dialog.onClickClose();
		EngineLoop.Step(2);

		// The pause button asks the same question, and confirming goes to the Title.
		GameObject.Find("MapMgr").GetComponent<MapMgr>().onClickPauseButton();
		dialog.onClickAlt1C();
		StepUntilScene("Title");
	}
}
