/*
 * Tests the Setting scene through SettingMgr's button handlers. OpenSetting loads Title first so
 * the save and sound singletons exist, and runs an optional progress step against them. It then
 * loads Setting with a hand-built hierarchy: the dialog objects, two volume sliders, sixteen
 * character panels and the story buttons, with the three sub-panels hidden. One frame is stepped
 * so the manager's start code reads that hierarchy before any handler is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingTests : SceneTest
{
	SettingMgr setting;
	DialogMgr dialog;

	void OpenSetting(System.Action progress = null)
	{
		Load("Title", () => { });
		if (progress != null) progress();
		Load("Setting", () =>
		{
			dialog = DialogObjects();
			setting = Obj("SettingMgr", null, typeof(SettingMgr)).GetComponent<SettingMgr>();
			// The manager shows its confirmation, result and tutorial dialogs through this object.
			setting.mDialogMgr = dialog.gameObject;
			Obj("BgmVolSlider", null, typeof(Slider));
			Obj("SeVolSlider", null, typeof(Slider));
			GameObject canvas = Obj("PanelCanvas", null);
			for (int i = 0; i < 16; i++)
			{
				// Indices 0–7 give CharPanel0–7 and indices 8–15 give EnemPanel0–7.
				GameObject image = Child(canvas, "CharacterPanel/Panel/Mask/Content/" + (i < 8 ? "CharPanel" + i : "EnemPanel" + (i - 8)) + "/Image");
				// An Image goes both on the Image child and on its parent panel.
				Obj("Image", image, typeof(Image)).transform.parent.gameObject.AddComponent<Image>();
				// Every panel text starts as "name", so a locked entry shows up as a cleared text.
				Text("Text", image.transform.parent.gameObject, "name");
			}
			Child(canvas, "StoryPanel/Panel/Mask/Content/ButtonPrologue").transform.parent.gameObject.AddComponent<RectTransform>();
			// ButtonWorld1 to ButtonWorld5 are created; their active state later shows which
			// worlds' stories are open.
			for (int i = 1; i < 6; i++) Child(canvas, "StoryPanel/Panel/Mask/Content/ButtonWorld" + i);
			foreach (string panel in new[] { "CreditPanel", "CharacterPanel", "StoryPanel" }) Child(canvas, panel).SetActive(false);
		});
		EngineLoop.Step();
	}

	/// <summary>A click on the dialog, and the frames until the scene has acted on it.</summary>
	static void Click(System.Action onClick)
	{
		onClick();
		// Thirty frames let the dialog close, run the scene's reaction and show any next panel.
		EngineLoop.Step(30);
	}

	static string DialogText(string panel) { return GameObject.Find("DialogMgr/" + panel + "/Text").GetComponent<Text>().text; }
	static GameObject Panel(string path) { return GameObject.Find("PanelCanvas").transform.Find(path).gameObject; }

	[Fact]
	public void DataIsDeletedAfterTwoConfirmations()
	{
		OpenSetting(() => SaveDataMgr.Instance.addCoinNum(500));
		setting.onClickDeleteButton();
		// One frame lets the first confirmation panel fill in its text.
		EngineLoop.Step();
		Assert.Equal("Delete the save data?", DialogText("Alt1Panel"));
		Click(dialog.onClickAlt1C);
		Assert.Equal("Really delete? This cannot be undone.", DialogText("Alt1Panel"));
		Click(dialog.onClickAlt1C);
		Assert.Equal("The save data was deleted.", DialogText("Alt1Panel"));
		// The -1 default tells a missing key apart from one written as 0. After deletion the coin
		// key holds 0.
		Assert.Equal(0, PlayerPrefs.GetInt("CoinNum", -1));
		dialog.onClickAlt1C();
		// Closing the result dialog returns to Title.
		StepUntilScene("Title");
	}

	[Fact]
	public void ClosingTheSecondConfirmationKeepsTheData()
	{
		OpenSetting(() => SaveDataMgr.Instance.addCoinNum(500));
		setting.onClickDeleteButton();
		Click(dialog.onClickAlt1C);
		// Closing at the second confirmation hides the dialog and deletes nothing.
		Click(dialog.onClickClose);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(500, SaveDataMgr.Instance.CoinNum);
	}

	[Fact]
	public void VolumeSlidersSetTheMasterVolumesSavedOnLeaving()
	{
		OpenSetting();
		GameObject.Find("BgmVolSlider").GetComponent<Slider>().value = 0.25f;
		setting.onChangeBgmVolume();
		GameObject.Find("SeVolSlider").GetComponent<Slider>().value = 0.5f;
		setting.onChangeSeVolume();
		Assert.Equal(0.25f, SoundMgr.Instance.BgmMasterVolume);
		// The sliders change the sound manager at once, but nothing reaches PlayerPrefs until the
		// back button.
		Assert.False(PlayerPrefs.HasKey("BgmMasterVolume"));

		setting.onClickBackButton();
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("BgmMasterVolume"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SeMasterVolume"));
	}

	[Fact]
	public void TutorialShowsItsThreeImageDialogs()
	{
		OpenSetting();
		setting.onClickTutorialButton();
		Assert.Equal("How to play 1/3", DialogText("ImgPanel"));
		Click(dialog.onClickImg);
		Assert.Equal("How to play 2/3", DialogText("ImgPanel"));
		Click(dialog.onClickImg);
		Assert.Equal("How to play 3/3", DialogText("ImgPanel"));
		// The third click closes the dialog instead of showing a fourth image.
		Click(dialog.onClickImg);
		Assert.False(dialog.gameObject.activeSelf);
	}

	[Fact]
	public void PanelsOpenAndCloseWithCharactersAndStoryLockedByProgress()
	{
		OpenSetting(() =>
		{
			// Progress is world 1 open and cLevelName[21] cleared once.
			SaveDataMgr.Instance.openWorld(1);
			SaveDataMgr.Instance.setLevelState(Common.Const.cLevelName[21], Common.Const.LevelState.Cleared1);
		});
		string characters = "CharacterPanel/Panel/Mask/Content/";
		// Locked entries get a black image and an empty text. EnemPanel3 keeps its text, so this
		// progress unlocks it.
		Assert.Equal(Color.black, Panel(characters + "CharPanel2/Image").GetComponent<Image>().color);
		Assert.Equal("", Panel(characters + "CharPanel4/Text").GetComponent<Text>().text);
		Assert.Equal(Color.black, Panel(characters + "EnemPanel0/Image").GetComponent<Image>().color);
		Assert.Equal("name", Panel(characters + "EnemPanel3/Text").GetComponent<Text>().text);
		// Only the story of the opened world gets a button.
		Assert.True(Panel("StoryPanel/Panel/Mask/Content/ButtonWorld1").activeSelf);
		Assert.False(Panel("StoryPanel/Panel/Mask/Content/ButtonWorld2").activeSelf);

		setting.onClickCharacterButton();
		Assert.True(Panel("CharacterPanel").activeSelf);
		// Escape closes the open sub-panel.
		Press(KeyCode.Escape);
		Assert.False(Panel("CharacterPanel").activeSelf);
		setting.onClickCreditButton();
		// While credits are open, the story button does nothing.
		setting.onClickStoryButton();
		Assert.True(Panel("CreditPanel").activeSelf && !Panel("StoryPanel").activeSelf);
		setting.onClickCloseCreditButton();
		Assert.False(Panel("CreditPanel").activeSelf);

		setting.onClickLinkButton();
		Assert.Equal(new[] { "http://game-site.example/" }, Application.OpenedURLs);
	}

	[Fact]
	public void StoryButtonReplaysThePrologueOrAnInterludeAndKeepsTheVolumes()
	{
		OpenSetting();
		GameObject.Find("BgmVolSlider").GetComponent<Slider>().value = 0.8f;
		setting.onChangeBgmVolume();
		// Index 0 replays the prologue and index 2 an interlude; each leaves the Setting scene.
		setting.onClickViewStoryButton(0);
		StepUntilScene("Prologue");
		EngineLoop.Step(10);
		OpenSetting();
		setting.onClickViewStoryButton(2);
		StepUntilScene("Interlude");
		PlayerPrefs.Folder = PlayerPrefs.Folder; // a relaunch reads the save back from the file
		// The volume chosen before leaving through a story is saved even though the back button
		// was never pressed.
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("BgmMasterVolume"));
	}
}
