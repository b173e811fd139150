/*
 * Tests the shop scene. OpenShop fixes the store's price text and loads Title with an ad listener.
 * It then sets coins and upgrade levels and loads Shop with an inactive DialogMgr, five buttons
 * with image and price, the heart, bullet and coin displays, and a notice dialog. Tests call the
 * click handlers and read PlayerPrefs, because each purchase is expected to be saved at once.
 * Store purchases go through UnityPurchasing test hooks: one not completed as paid fails, and
 * CompletePaidPurchaseForTest delivers it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests : SceneTest
{
	ShopMgr shop;
	GameObject notice;

	void OpenShop(int coins, int heartLv = 0, int bulletLv = 0, bool withDialog = true)
	{
		UnityPurchasing.LocalizedPriceStringForTest = "$1.99";
		Load("Title", () => Obj("AdListener", null, typeof(ELDETEC.AdListener)));
		SaveDataMgr.Instance.addCoinNum(coins);
		SaveDataMgr.Instance.addPlayerHeartNumLv(heartLv);
		SaveDataMgr.Instance.addPlayerBulletNumLv(bulletLv);
		Load("Shop", () =>
		{
			GameObject dialog = Obj("DialogMgr", null, typeof(DialogMgr));
			dialog.SetActive(false);
			shop = Obj("ShopMgr", null, typeof(ShopMgr)).GetComponent<ShopMgr>();
			// With withDialog false, mDialogMgr stays unset.
			if (withDialog) shop.mDialogMgr = dialog;
			foreach (string name in new[] { "HeartButton", "BulletButton", "HeartMaxButton", "BulletMaxButton", "StaminaInfButton" })
			{
				GameObject content = Obj("Content", Obj(name, null, typeof(Image)));
				Obj("Image", content, typeof(Image));
				// Each button's price is a Text with a coin icon under it.
				Obj("ImageCoin", Text("Price", content).gameObject, typeof(Image));
			}
			Obj("UIHearts", null, typeof(UIHeart)).GetComponent<UIHeart>().mHeartIcon = EngineLoop.Prefab("Heart");
			GameObject bullets = Obj("UIBullets", null, typeof(UIBullet));
			bullets.GetComponent<UIBullet>().mBulletIcon = EngineLoop.Prefab("Bullet").AddComponent<Image>().gameObject;
			Obj("ChargeBar", bullets);
			GameObject coin = Obj("UICoin", null, typeof(UICoin));
			Text("CoinNum", coin);
			Text("CoinNumS", coin);
			// The purchase notice lives under the common dialog manager and has a message, close
			// button and loading object.
			notice = Obj("Dialog", Obj("CommonDialogManager", null, typeof(ELDETEC.CommonDialogManager)));
			Text("Message", notice);
			Obj("CloseButton", notice);
			Obj("Loading", notice);
		});
		EngineLoop.Step();
	}

	static string Price(string button) { return GameObject.Find(button).transform.Find("Content/Price").GetComponent<Text>().text; }
	static bool Clickable(string button) { return GameObject.Find(button).GetComponent<Image>().raycastTarget; }
	static int Icons(string row) { return GameObject.Find(row).transform.childCount; }

	[Fact]
	public void CoinUpgradeRaisesTheLevelTakesTheCoinsAndSaves()
	{
		OpenShop(1000);
		// The coin buttons show ×cost and the store buttons show the localized price.
		Assert.Equal("×200", Price("HeartButton"));
		Assert.Equal("$1.99", Price("HeartMaxButton"));

		shop.onClickHeartButton();
		// The heart level starts at 1, so one purchase raises it to 2 and 1000 coins fall to 800.
		// The bullet level goes from 0 to 1, leaving 790.
		Assert.Equal(2, PlayerPrefs.GetInt("PlayerHeartNumLv"));
		Assert.Equal(800, PlayerPrefs.GetInt("CoinNum"));
		shop.onClickBulletButton();
		Assert.Equal(1, PlayerPrefs.GetInt("PlayerBulletNumLv"));
		EngineLoop.Step();

		// Three heart icons. The bullet row holds two icons plus the charge bar.
		Assert.Equal(3, Icons("UIHearts"));
		Assert.Equal(3, Icons("UIBullets")); // and the charge bar
		Assert.Equal("790", GameObject.Find("UICoin/CoinNum").GetComponent<Text>().text);
		// The price moves on to the next level's cost.
		Assert.Equal("×500", Price("HeartButton"));
	}

	[Fact]
	public void TooFewCoinsOrTheTopLevelBuysNothingAndGreysTheButton()
	{
		// 150 coins is below the 200 heart cost, and the bullet level is already at its maximum.
		OpenShop(150, 0, Common.Const.cPlayerBulletNumLvMax);
		// A button that cannot buy has raycastTarget off and its image greyed to 0.5.
		Assert.False(Clickable("HeartButton") || Clickable("BulletButton") || Clickable("BulletMaxButton"));
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), GameObject.Find("HeartButton/Content/Image").GetComponent<Image>().color);

		shop.onClickHeartButton();
		shop.onClickBulletButton();
		Assert.Equal(150, SaveDataMgr.Instance.CoinNum);
		Assert.Equal(1, SaveDataMgr.Instance.PlayerHeartNumLv);
	}

	[Fact]
	public void UnpaidStorePurchaseShowsTheFailureAndGrantsNothing()
	{
		OpenShop(0);
		shop.onClickHeartMaxButton();
		shop.onClickBulletMaxButton();
		shop.onClickInfStaminaButton();

		Assert.True(notice.activeSelf && notice.transform.Find("CloseButton").gameObject.activeSelf);
		Assert.Equal("The purchase failed.", notice.transform.Find("Message").GetComponent<Text>().text);
		// Heart level 1 plus bullet level 0 is unchanged.
		Assert.Equal(1, SaveDataMgr.Instance.PlayerHeartNumLv + SaveDataMgr.Instance.PlayerBulletNumLv);
		Assert.False(SaveDataMgr.Instance.IsStaminaInf || SaveDataMgr.Instance.IsAdsDisable);
	}

	[Fact]
	public void PaidPurchasesAreGrantedThroughProcessPurchase()
	{
		OpenShop(0);
		shop.onClickHeartMaxButton();
		// Completing every non-consumable product grants all upgrades, infinite stamina and no
		// ads, even though only one purchase was started here.
		foreach (string id in Purchaser.nonConsumableProductIDs) UnityPurchasing.CompletePaidPurchaseForTest(id);

		Assert.False(notice.activeSelf);
		Assert.Equal(Common.Const.cPlayerHeartNumLvMax, PlayerPrefs.GetInt("PlayerHeartNumLv"));
		Assert.Equal(Common.Const.cPlayerBulletNumLvMax, PlayerPrefs.GetInt("PlayerBulletNumLv"));
		// Each flag is stored as 1, so the bitwise AND is 1 only when both are set.
		Assert.Equal(1, PlayerPrefs.GetInt("IsHeartMaxPurchased") & PlayerPrefs.GetInt("IsBulletMaxPurchased"));
		Assert.Equal(1, PlayerPrefs.GetInt("IsStaminaInf") & PlayerPrefs.GetInt("IsAdsDisable"));
		Assert.False(AdNetwork.Banner.IsShown);
		// Bought store items can no longer be clicked.
		Assert.False(Clickable("HeartMaxButton") || Clickable("BulletMaxButton") || Clickable("StaminaInfButton"));
	}

	[Fact]
	public void RestoreAsksTheStoreOnApplePlatformsOnly()
	{
		OpenShop(0);
		shop.onClickRestoreContentsButon();
		// On other platforms restore makes no store request.
		Assert.Equal(0, UnityPurchasing.RestoreCount);
		Application.platform = RuntimePlatform.IPhonePlayer;
		shop.onClickRestoreContentsButon();
		Assert.Equal(1, UnityPurchasing.RestoreCount);
	}

	[Fact]
	public void BackKeyGoesToTheLastLevelSelectScene()
	{
		// A shop with no dialog manager, which its Start allows.
		OpenShop(0, withDialog: false);
		// Escape is held until the shop leaves for Map, the level select used here.
		Input.SetKey(KeyCode.Escape, true);
		StepUntilScene("Map");
	}
}
