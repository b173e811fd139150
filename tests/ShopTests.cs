using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests : SceneTest
{
	ShopMgr shop;
	GameObject notice;

	public ShopTests() { NewStore(); }

	public override void Dispose()
	{
		base.Dispose();
		NewStore();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	/// <summary>The store as on a new launch: the stand-in's state and Purchaser's static controller.</summary>
	static void NewStore()
	{
		UnityPurchasing.Reset();
		foreach (string field in new[] { "storeController", "storeExtensionProvider" })
			typeof(Purchaser).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	static GameObject ShopButton(string name)
	{
		GameObject button = Obj(name, null, typeof(Image));
		GameObject content = Obj("Content", button);
		Obj("Image", content, typeof(Image));
		Obj("ImageCoin", Text("Price", content).gameObject, typeof(Image));
		return button;
	}

	/// <summary>The game starts (the store answers with its prices), then the Shop is loaded.</summary>
	void OpenShop(int coins, int heartLv = 0, int bulletLv = 0)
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
			shop.mDialogMgr = dialog;
			foreach (string name in new[] { "HeartButton", "BulletButton", "HeartMaxButton", "BulletMaxButton", "StaminaInfButton" })
				ShopButton(name);
			GameObject heart = EngineLoop.Prefab("Heart");
			Obj("UIHearts", null, typeof(UIHeart)).GetComponent<UIHeart>().mHeartIcon = heart;
			GameObject bullet = EngineLoop.Prefab("Bullet");
			bullet.AddComponent<Image>();
			GameObject bullets = Obj("UIBullets", null, typeof(UIBullet));
			bullets.GetComponent<UIBullet>().mBulletIcon = bullet;
			Obj("ChargeBar", bullets);
			GameObject coin = Obj("UICoin", null, typeof(UICoin));
			Text("CoinNum", coin);
			Text("CoinNumS", coin);
			GameObject common = Obj("CommonDialogManager", null, typeof(ELDETEC.CommonDialogManager));
			notice = Obj("Dialog", common);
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
		Assert.Equal("×200", Price("HeartButton"));
		Assert.Equal("×10", Price("BulletButton"));
		Assert.Equal("$1.99", Price("HeartMaxButton"));
		Assert.Equal("$1.99", Price("StaminaInfButton"));

		shop.onClickHeartButton();
		shop.onClickBulletButton();
		EngineLoop.Step();

		Assert.Equal(2, PlayerPrefs.GetInt("PlayerHeartNumLv"));
		Assert.Equal(1, PlayerPrefs.GetInt("PlayerBulletNumLv"));
		Assert.Equal(790, PlayerPrefs.GetInt("CoinNum"));
		Assert.Equal(3, Icons("UIHearts"));
		Assert.Equal(3, Icons("UIBullets")); // two icons and the charge bar
		Assert.Equal("790", GameObject.Find("UICoin/CoinNum").GetComponent<Text>().text);
		Assert.Equal("×500", Price("HeartButton"));
		Assert.Equal("×100", Price("BulletButton"));
	}

	[Fact]
	public void TooFewCoinsOrTheTopLevelBuysNothingAndGreysTheButton()
	{
		OpenShop(150, 0, Common.Const.cPlayerBulletNumLvMax);
		Assert.False(Clickable("HeartButton"));
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), GameObject.Find("HeartButton/Content/Image").GetComponent<Image>().color);
		Assert.True(Clickable("HeartMaxButton"));
		Assert.False(Clickable("BulletButton"));
		Assert.False(Clickable("BulletMaxButton"));
		Assert.Null(GameObject.Find("BulletButton/Content/Price"));

		shop.onClickHeartButton();
		shop.onClickBulletButton();

		Assert.Equal(150, SaveDataMgr.Instance.CoinNum);
		Assert.Equal(1, SaveDataMgr.Instance.PlayerHeartNumLv);
		Assert.Equal(Common.Const.cPlayerBulletNumLvMax, SaveDataMgr.Instance.PlayerBulletNumLv);
	}

	[Fact]
	public void UnpaidStorePurchaseShowsTheFailureAndGrantsNothing()
	{
		OpenShop(0);
		shop.onClickHeartMaxButton();
		shop.onClickBulletMaxButton();
		shop.onClickInfStaminaButton();

		Assert.True(notice.activeSelf);
		Assert.True(notice.transform.Find("CloseButton").gameObject.activeSelf);
		Assert.Equal("The purchase failed.", notice.transform.Find("Message").GetComponent<Text>().text);
		Assert.Equal(1, SaveDataMgr.Instance.PlayerHeartNumLv);
		Assert.Equal(0, SaveDataMgr.Instance.PlayerBulletNumLv);
		Assert.False(SaveDataMgr.Instance.IsStaminaInf || SaveDataMgr.Instance.IsAdsDisable);
	}

	[Fact]
	public void PaidPurchasesAreGrantedThroughProcessPurchase()
	{
		OpenShop(0);
		shop.onClickHeartMaxButton();
		foreach (string id in Purchaser.nonConsumableProductIDs) UnityPurchasing.CompletePaidPurchaseForTest(id);

		Assert.False(notice.activeSelf);
		Assert.Equal(Common.Const.cPlayerHeartNumLvMax, PlayerPrefs.GetInt("PlayerHeartNumLv"));
		Assert.Equal(Common.Const.cPlayerBulletNumLvMax, PlayerPrefs.GetInt("PlayerBulletNumLv"));
		Assert.Equal(1, PlayerPrefs.GetInt("IsHeartMaxPurchased") & PlayerPrefs.GetInt("IsBulletMaxPurchased"));
		Assert.Equal(1, PlayerPrefs.GetInt("IsStaminaInf") & PlayerPrefs.GetInt("IsAdsDisable"));
		Assert.False(AdNetwork.Banner.IsShown);
		Assert.Equal(Common.Const.cPlayerHeartNum[Common.Const.cPlayerHeartNumLvMax], Icons("UIHearts"));
		Assert.False(Clickable("HeartMaxButton") || Clickable("BulletMaxButton") || Clickable("StaminaInfButton"));
	}

	[Fact]
	public void RestoreAsksTheStoreOnApplePlatformsOnlyAndNothingWithoutNetwork()
	{
		OpenShop(0);
		shop.onClickRestoreContentsButon();
		Assert.Equal(0, UnityPurchasing.RestoreCount);

		Application.platform = RuntimePlatform.IPhonePlayer;
		Application.internetReachability = NetworkReachability.NotReachable;
		shop.onClickRestoreContentsButon();
		shop.onClickHeartMaxButton();
		Assert.Equal(0, UnityPurchasing.RestoreCount);
		Assert.Equal("No network connection.", notice.transform.Find("Message").GetComponent<Text>().text);
		Assert.Null(UnityPurchasing.LastFailureReason);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		shop.onClickRestoreContentsButon();
		Assert.Equal(1, UnityPurchasing.RestoreCount);
	}

	[Fact]
	public void BackKeyGoesToTheLastLevelSelectScene()
	{
		OpenShop(0);
		Input.SetKey(KeyCode.Escape, true);
		StepUntilScene("Map");
	}
}
