/*
 * Tests the game's managers in scenes built inside Load. They cover the title texts per language,
 * the Fader's fade in and out, rewarded videos from the dialog's video button, the store dialogs
 * around purchase attempts, translation on inactive objects, and the AdListener kept across
 * scenes. Each of the three helpers builds one scene's objects and hands back the piece the tests
 * drive. Ad and network outcomes are set through WatchToEnd and internetReachability before the
 * calls they affect.
 */
using ELDETEC;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class EldetecTests : SceneTest
{
	/// <summary>The title scene's objects, with a Text holding a key as the scene's UI does.</summary>
	Text LoadTitle()
	{
		Text text = null;
		Load("Title", () =>
		{
			Obj("Logo_Jp", null, typeof(Image));
			Obj("Logo_En", null, typeof(Image));
			text = Text("ExitText", null, "cmn_exit");
			Obj("TitleMgr", null, typeof(TitleMgr));
		});
		// One frame lets TitleMgr run and apply the texts before the caller reads ExitText.
		EngineLoop.Step();
		return text;
	}

	/// <summary>A scene's DialogMgr with the panels and children that it looks up, active.</summary>
	static DialogMgr DialogWithAdListener()
	{
		DialogMgr dialog = null;
		Load("Map", () =>
		{
			Obj("AdListener", null, typeof(AdListener));
			dialog = DialogObjects();
			// Activated during the build, so the panels are live when a test clicks.
			dialog.gameObject.SetActive(true);
		});
		return dialog;
	}

	/// <summary>The shop scene's CommonDialogManager with its Dialog children.</summary>
	static GameObject LoadShopWithStoreDialog()
	{
		GameObject dialog = null;
		Load("Shop", () =>
		{
			GameObject manager = Obj("CommonDialogManager", null);
			dialog = Obj("Dialog", manager);
			Text("Message", dialog);
			Obj("CloseButton", dialog);
			Obj("Loading", dialog);
			// Added only once Dialog and its children exist, so any lookup it does on being added
			// finds them.
			manager.AddComponent<CommonDialogManager>();
		});
		// Read after the load, so the messages asserted later come from this table.
		TranslateManager.Instance.Read("Texts/game_texts");
		return dialog;
	}

	[Fact]
	public void TitleTextsAreAppliedInJapaneseAndInEnglish()
	{
		Config.ChangeLanguage(SystemLanguage.Japanese);
		// Each language loads the title afresh, and ExitText's key cmn_exit is expected to become
		// that language's word.
		Assert.Equal("終了", LoadTitle().text);

		Config.ChangeLanguage(SystemLanguage.English);
		Assert.Equal("Exit", LoadTitle().text);
	}

	[Fact]
	public void FaderFadesInHoldsAndFadesOutThroughTheTweens()
	{
		Fader fader = null;
		Load("Game", () =>
		{
			Obj("DebugConsole", null, typeof(DebugConsole));
			fader = Obj("Fader", null, typeof(Image), typeof(Fader)).GetComponent<Fader>();
		});
		Image image = fader.GetComponent<Image>();
		// The starting values of true and -1 make the assertions fail if OnComplete never runs.
		bool done = false, blockedAtComplete = true;
		float alphaAtComplete = -1f, peak = 0f;
		fader.Fade(0.5f, 1f).OnComplete(() => { done = true; alphaAtComplete = image.color.a; blockedAtComplete = image.raycastTarget; });
		// The image blocks raycasts from the moment the fade starts.
		Assert.True(image.raycastTarget);
		// Up to 150 frames, stopping at completion, while peak keeps the highest alpha seen on the
		// way.
		for (int i = 0; i < 150 && !done; i++) { EngineLoop.Step(); peak = System.Math.Max(peak, image.color.a); }

		// OnComplete's action runs once the fade has gone back out.
		Assert.Equal(1f, peak);
		Assert.Equal(0f, alphaAtComplete);
		Assert.False(blockedAtComplete);
	}

	[Fact]
	public void RewardedVideoFromTheVideoButtonReachesTheGivenCallbackOnlyWhenWatchedToTheEnd()
	{
		DialogMgr dialog = DialogWithAdListener();
		int rewarded = 0;

		// Closed before the end: a cancel, and the dialog takes the next video click.
		AdNetwork.RewardedVideo.WatchToEnd = false;
		dialog.setupNoStamina("Not enough stamina", true, () => rewarded++);
		dialog.onClickVideo();
		EngineLoop.Step();
		Assert.Equal(0, rewarded);

		AdNetwork.RewardedVideo.WatchToEnd = true;
		// With WatchToEnd on, the retry callback runs once, so rewarded counts 1 in all.
		dialog.setupRetry("Retry?", () => rewarded++);
		dialog.onClickVideo();
		EngineLoop.Step();
		Assert.Equal(1, rewarded);
		// Both clicks showed a video, the cancelled one included.
		Assert.Equal(2, AdNetwork.RewardedVideo.ShownCount);
		// After the reward, the retry panel's VideoButton is expected to be hidden.
		Assert.False(dialog.RetryPanel.transform.Find("VideoButton").gameObject.activeSelf);
	}

	[Fact]
	public void StoreDialogIsShownAndClosedAroundAPurchaseAttempt()
	{
		GameObject dialog = LoadShopWithStoreDialog();
		Assert.False(dialog.activeSelf);

		// The store is unavailable here, so the purchase is expected to fail, opening the dialog
		// with the failure message and recording PurchasingUnavailable.
		SingletonMgr.Instance.PurchaserInstance.Buy(EStoreProduct.noAds);
		Assert.True(dialog.activeSelf);
		Assert.Equal("The purchase failed.", dialog.transform.Find("Message").GetComponent<Text>().text);
		Assert.Equal(PurchaseFailureReason.PurchasingUnavailable, UnityPurchasing.LastFailureReason);

		CommonDialogManager.Instance.OnClickClose();
		Assert.False(dialog.activeSelf);
	}

	[Fact]
	public void StoreNoticeHasACloseButtonAndTheLoadingDialogNone()
	{
		GameObject dialog = LoadShopWithStoreDialog();
		CommonDialogManager.Instance.SetDialog(TranslateManager.Instance.GetText("40005"), null);
		// While loading, Loading shows and CloseButton is hidden.
		CommonDialogManager.Instance.EnterLoadingDialog(true);
		Assert.True(dialog.transform.Find("Loading").gameObject.activeSelf);
		Assert.False(dialog.transform.Find("CloseButton").gameObject.activeSelf);

		// With no network the purchase is expected to stop before reaching UnityPurchasing, so no
		// failure reason is recorded, and the dialog switches from loading to the notice with a
		// close button.
		Application.internetReachability = NetworkReachability.NotReachable;
		SingletonMgr.Instance.PurchaserInstance.Buy(EStoreProduct.maximizeLife);
		Assert.Equal("No network connection.", dialog.transform.Find("Message").GetComponent<Text>().text);
		Assert.False(dialog.transform.Find("Loading").gameObject.activeSelf);
		Assert.True(dialog.transform.Find("CloseButton").gameObject.activeSelf);
		Assert.Null(UnityPurchasing.LastFailureReason);
	}

	[Fact]
	public void TextsGoByLanguageToInactiveObjectsAndLeaveUnknownKeys()
	{
		Text hidden = null, other = null;
		Load("Setting", () =>
		{
			GameObject panel = Obj("Panel", null);
			hidden = Text("NextText", panel, "cmn_next");
			other = Text("Other", null, "no_such_key");
			// The panel is turned off inside the build, so NextText is inactive when the texts are
			// applied.
			panel.SetActive(false);
		});
		Config.ChangeLanguage(SystemLanguage.Korean);
		TranslateManager.Instance.Read("Texts/game_texts");
		// The table is read in Korean after the language change, then applied to the scene's
		// Texts, inactive ones included.
		TranslateManager.Instance.ApplyAllUIText();

		Assert.Equal("다음", hidden.text);
		// An unknown key stays as the text, and GetText returns the key itself.
		Assert.Equal("no_such_key", other.text);
		Assert.Equal("no_such_key", TranslateManager.Instance.GetText("no_such_key"));
	}

	[Fact]
	public void AdListenerOfTheFirstSceneIsKeptAndShowsEveryThirdInterstitial()
	{
		Load("Title", () => Obj("AdListener", null, typeof(AdListener)));
		AdListener first = AdListener.Instance;
		// Every later scene load builds a fresh AdListener, so the test can check that the first
		// one outlives them.
		EngineLoop.SceneBuilder = name => Obj("AdListener", null, typeof(AdListener));

		foreach (string scene in new[] { "Map", "Game", "Map" })
		{
			// The count is checked before each of the three transitions, so the first two must
			// show none.
			Assert.Equal(0, AdNetwork.Interstitial.ShownCount);
			SceneMgr.Instance.transitScene(scene, true, false);
			StepUntilScene(scene);
			EngineLoop.Step(10);
		}

		// The third transition shows the single interstitial, and the first listener remains the
		// only one, with the banner shown.
		Assert.Equal(1, AdNetwork.Interstitial.ShownCount);
		Assert.Same(first, AdListener.Instance);
		Assert.Single(Object.FindObjectsOfType<AdListener>());
		Assert.True(AdNetwork.Banner.IsShown);
	}
}
