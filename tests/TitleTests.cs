/*
 * Runs the Title scene with BuildTitle's objects and follows its taps, long press, Escape dialog,
 * logo language and banner. Between runs the save is written and EngineLoop.Reset is called, so
 * the next Load reads the stored progress.
 */
using UnityEngine;
using Xunit;

public class TitleTests : SceneTest
{
	DialogMgr dialog;

	/// <summary>The Title scene's objects, with the exit dialog hidden as the scene holds it.</summary>
	void BuildTitle()
	{
		Obj("AdListener", null, typeof(ELDETEC.AdListener));
		Obj("Logo_Jp", null, typeof(UnityEngine.UI.Image));
		Obj("Logo_En", null, typeof(UnityEngine.UI.Image));
		Text("InstText", null);
		dialog = DialogObjects();
		Obj("TitleMgr", null, typeof(TitleMgr)).GetComponent<TitleMgr>().mDialogMgr = dialog.gameObject;
		Obj("TitleSeq", null, typeof(TitleSeq));
	}

	[Fact]
	public void FirstTapGoesToThePrologueAndALaterRunsTapToTheMap()
	{
		// Analytics collection is switched off first so the test can see Title turn it back on.
		Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
		Load("Title", BuildTitle);
		EngineLoop.Step();
		Assert.True(Firebase.Analytics.FirebaseAnalytics.AnalyticsCollectionEnabled);
		Assert.True(GameObject.Find("Logo_En") != null);
		Assert.True(GameObject.Find("Logo_Jp") == null);
		Assert.True(AdNetwork.Banner.IsShown);
		Tap(Vector3.zero);
		// Before the first play is marked done, a tap leads to the prologue.
		StepUntilScene("Prologue");

		SaveDataMgr.Instance.set1stPlayDone();
		SaveDataMgr.Instance.save();
		EngineLoop.Reset();
		Load("Title", BuildTitle);
		Tap(Vector3.zero);
		StepUntilScene("Map");
	}

	[Fact]
	public void JapaneseLogoShowsAndTheBannerIsHiddenOnceAdsWereBought()
	{
		Load("Title", () => { });
		SaveDataMgr.Instance.setAdsDisable();
		SaveDataMgr.Instance.save();
		EngineLoop.Reset();

		// With Japanese chosen, only the Japanese logo is kept.
		ELDETEC.Config.ChangeLanguage(SystemLanguage.Japanese);
		Load("Title", BuildTitle);
		EngineLoop.Step();
		Assert.True(GameObject.Find("Logo_Jp") != null);
		Assert.True(GameObject.Find("Logo_En") == null);
		Assert.False(AdNetwork.Banner.IsShown);
	}

	[Fact]
	public void LongPressInADebugBuildGoesToDevLevelSelect()
	{
		UnityEngine.Debug.isDebugBuild = true;
		Load("Title", BuildTitle);
		// Holding the button for up to 120 frames counts as a long press.
		Input.SetMouseButton(0, true);
		StepUntilScene("DevLevelSelect", 120);
	}

	[Fact]
	public void EscapeOpensTheExitDialogWhoseCloseResumesAndWhoseExitQuits()
	{
		Load("Title", BuildTitle);
		TitleSeq titleSeq = Object.FindObjectOfType<TitleSeq>();
		// The press starts before Escape, so it is already held when the dialog opens.
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Press(KeyCode.Escape);
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("Quit the game?", dialog.Alt1Panel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
		// The exit dialog stops time and disables TitleSeq until it closes.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(titleSeq.enabled);

		// The press that began before the pause is let go during it and counts for nothing.
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
		dialog.onClickClose();
		EngineLoop.Step();
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(titleSeq.enabled);
		Assert.True(GameObject.Find("InstText") != null);
		// Closing the dialog leaves the scene on Title; the press released during the pause did
		// not act as a tap.
		Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

		Press(KeyCode.Escape);
		// The dialog's confirm button asks the application to quit.
		dialog.onClickAlt1C();
		EngineLoop.Step(10);
		Assert.True(Application.QuitRequested);
	}
}
