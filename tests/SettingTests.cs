using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingTests : SceneTest
{
	SettingMgr setting;
	DialogMgr dialog;

	/// <summary>The game starts, progress is set, then the Setting scene is loaded.</summary>
	void OpenSetting(System.Action progress = null)
	{
		Load("Title", () => { });
		if (progress != null) progress();
		Load("Setting", () =>
		{
			GameObject dialogObject = Obj("DialogMgr", null, typeof(DialogMgr));
			dialog = dialogObject.GetComponent<DialogMgr>();
			dialog.LvInfoPanel = Obj("LvInfoPanel", dialogObject);
			dialog.RetryPanel = Obj("RetryPanel", dialogObject);
			dialog.NoStaminaPanel = Obj("NoStaminaPanel", dialogObject);
			dialog.Alt1Panel = Obj("Alt1Panel", dialogObject);
			Text("Text", dialog.Alt1Panel);
			Obj("LoginBonus", dialog.Alt1Panel);
			Text("Text", Obj("Content", Obj("Alt1Button", dialog.Alt1Panel)));
			dialog.ImgPanel = Obj("ImgPanel", dialogObject);
			Obj("Image", dialog.ImgPanel, typeof(Image));
			Text("Text", dialog.ImgPanel);
			Text("Text", Obj("Content", Obj("ImgButton", dialog.ImgPanel)));
			dialogObject.SetActive(false);
			setting = Obj("SettingMgr", null, typeof(SettingMgr)).GetComponent<SettingMgr>();
			setting.mDialogMgr = dialogObject;
			Obj("BgmVolSlider", null, typeof(Slider)).GetComponent<Slider>().onValueChanged.AddListener(v => setting.onChangeBgmVolume());
			Obj("SeVolSlider", null, typeof(Slider)).GetComponent<Slider>().onValueChanged.AddListener(v => setting.onChangeSeVolume());
			GameObject canvas = Obj("PanelCanvas", null);
			Obj("CreditPanel", canvas).SetActive(false);
			GameObject characters = Obj("Content", Obj("Mask", Obj("Panel", Obj("CharacterPanel", canvas))));
			for (int i = 0; i < 16; i++)
			{
				GameObject panel = Obj(i < 8 ? "CharPanel" + i : "EnemPanel" + (i - 8), characters);
				Obj("Image", Obj("Image", panel, typeof(Image)), typeof(Image));
				Text("Text", panel, "name");
			}
			characters.transform.parent.parent.parent.gameObject.SetActive(false);
			GameObject story = Obj("Content", Obj("Mask", Obj("Panel", Obj("StoryPanel", canvas))), typeof(RectTransform));
			Obj("ButtonPrologue", story);
			for (int i = 1; i < 6; i++) Obj("ButtonWorld" + i, story);
			story.transform.parent.parent.parent.gameObject.SetActive(false);
		});
		EngineLoop.Step();
	}

	/// <summary>The dialog's button is clicked and the frames pass until the scene has acted on it.</summary>
	static void Click(System.Action onClick)
	{
		onClick();
		EngineLoop.Step(30);
	}

	static string DialogText(string panel) { return GameObject.Find("DialogMgr/" + panel + "/Text").GetComponent<Text>().text; }
	static GameObject Panel(string path) { return GameObject.Find("PanelCanvas").transform.Find(path).gameObject; }

	[Fact]
	public void DataIsDeletedAfterTwoConfirmations()
	{
		OpenSetting(() => { SaveDataMgr.Instance.addCoinNum(500); SaveDataMgr.Instance.save(); });
		setting.onClickDeleteButton();
		EngineLoop.Step();
		Assert.Equal("Delete the save data?", DialogText("Alt1Panel"));
		Click(dialog.onClickAlt1C);
		Assert.Equal("Really delete? This cannot be undone.", DialogText("Alt1Panel"));
		Assert.Equal(500, PlayerPrefs.GetInt("CoinNum"));
		Click(dialog.onClickAlt1C);
		Assert.Equal("The save data was deleted.", DialogText("Alt1Panel"));
		Assert.Equal(0, SaveDataMgr.Instance.CoinNum);
		Assert.Equal(0, PlayerPrefs.GetInt("CoinNum", -1));
		dialog.onClickAlt1C();
		StepUntilScene("Title");
	}

	[Fact]
	public void ClosingEitherConfirmationKeepsTheData()
	{
		OpenSetting(() => SaveDataMgr.Instance.addCoinNum(500));
		setting.onClickDeleteButton();
		Click(dialog.onClickClose);
		Assert.False(dialog.gameObject.activeSelf);
		setting.onClickDeleteButton();
		Click(dialog.onClickAlt1C);
		Click(dialog.onClickClose);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(500, SaveDataMgr.Instance.CoinNum);
	}

	[Fact]
	public void VolumeSlidersSetTheMasterVolumesSavedOnLeaving()
	{
		OpenSetting();
		GameObject.Find("BgmVolSlider").GetComponent<Slider>().value = 0.25f;
		GameObject.Find("SeVolSlider").GetComponent<Slider>().value = 0.5f;
		Assert.Equal(0.25f, SoundMgr.Instance.BgmMasterVolume);
		Assert.Equal(0.5f, SoundMgr.Instance.SeMasterVolume);
		Assert.False(PlayerPrefs.HasKey("BgmMasterVolume"));

		setting.onClickBackButton();
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("BgmMasterVolume"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SeMasterVolume"));
		StepUntilScene("Map");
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
		Assert.Equal("OK", DialogText("ImgPanel/ImgButton/Content"));
		Click(dialog.onClickImg);
		Assert.False(dialog.gameObject.activeSelf);
	}

	[Fact]
	public void PanelsOpenAndCloseWithCharactersAndStoryLockedByProgress()
	{
		OpenSetting(() =>
		{
			SaveDataMgr.Instance.openWorld(1);
			SaveDataMgr.Instance.setLevelState(Common.Const.cLevelName[21], Common.Const.LevelState.Cleared1);
		});
		Color black = new Color(0f, 0f, 0f);
		Assert.Equal(black, Panel("CharacterPanel/Panel/Mask/Content/CharPanel2/Image").GetComponent<Image>().color);
		Assert.Equal(Color.white, Panel("CharacterPanel/Panel/Mask/Content/CharPanel3/Image").GetComponent<Image>().color);
		Assert.Equal("", Panel("CharacterPanel/Panel/Mask/Content/CharPanel4/Text").GetComponent<Text>().text);
		Assert.Equal(black, Panel("CharacterPanel/Panel/Mask/Content/EnemPanel0/Image").GetComponent<Image>().color);
		Assert.Equal(Color.white, Panel("CharacterPanel/Panel/Mask/Content/EnemPanel3/Image/Image").GetComponent<Image>().color);
		Assert.True(Panel("StoryPanel/Panel/Mask/Content/ButtonWorld1").activeSelf);
		Assert.False(Panel("StoryPanel/Panel/Mask/Content/ButtonWorld2").activeSelf);

		setting.onClickCharacterButton();
		Assert.True(Panel("CharacterPanel").activeSelf);
		Input.SetKey(KeyCode.Escape, true);
		EngineLoop.Step();
		Assert.False(Panel("CharacterPanel").activeSelf);
		Input.SetKey(KeyCode.Escape, false);
		setting.onClickCreditButton();
		setting.onClickStoryButton();
		Assert.True(Panel("CreditPanel").activeSelf);
		Assert.False(Panel("StoryPanel").activeSelf);
		setting.onClickCloseCreditButton();
		setting.onClickStoryButton();
		setting.onClickCloseStoryButton();
		Assert.False(Panel("CreditPanel").activeSelf || Panel("StoryPanel").activeSelf);

		setting.onClickLinkButton();
		Assert.Equal(new[] { "http://game-site.example/" }, Application.OpenedURLs);
	}

	[Fact]
	public void StoryButtonReplaysThePrologueOrAnInterlude()
	{
		OpenSetting();
		setting.onClickViewStoryButton(0);
		StepUntilScene("Prologue");
		EngineLoop.Step(10);
		OpenSetting();
		setting.onClickViewStoryButton(2);
		StepUntilScene("Interlude");
	}
}
