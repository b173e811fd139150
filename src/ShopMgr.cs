/*
 * Runs the shop screen, which sells coin-bought heart and shuriken level-ups plus three store
 * products. Start caches the five buttons by name and calls updatePrices_, which reads coins,
 * levels and flags from SaveDataMgr to write each price and to grey out and block each button that
 * cannot be used. Coin purchases check level and coins again, then update the save, write it, and
 * refresh this screen and the HUD. The store buttons only start a purchase; its effects are
 * applied separately by makeLifeMax, makeShurikenMax and makeNoAdsAndStaminaInf. Escape and the
 * back button leave for level select once, guarded by mState_.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ELDETEC;

public class ShopMgr : MonoBehaviour
{
	//	====================================================
	//	Inspector material

	public GameObject mDialogMgr;
	/// <summary>
	/// Taken from mDialogMgr in Start; it stays null when the inspector field is empty, and Update
	/// checks for that.
	/// </summary>
	private DialogMgr mDialogMgrScript_;



	//	====================================================
	//	member material

	GameObject mHeartButton_ = null;
	/// <summary>
	/// Filled by name in Start; updatePrices_ looks under each one for Content/Price,
	/// Content/Price/ImageCoin and Content/Image, so every button needs that hierarchy.
	/// </summary>
	GameObject mBulletButton_ = null;
	GameObject mHeartMaxButton_ = null;
	GameObject mBulletMaxButton_ = null;
	GameObject mStaminaInfButton_ = null;



	/// <summary>
	/// Wait accepts back input; TransitScene is set once the scene change has started, so later
	/// Escape or back presses do nothing.
	/// </summary>
	private State mState_ = State.Wait;
	
	private enum State
	{
		Wait, TransitScene,
	}



	//	====================================================
	//	public method

	void Awake()
	{
		// Awake runs before Start, so the text table is loaded before ApplyAllUIText and the
		// GetText calls in updatePrices_.
		TranslateManager.Instance.Read( "Texts/game_texts" );
	}

	void Start()
	{
		// UpdateText.
		TranslateManager.Instance.ApplyAllUIText();

		if( mDialogMgr != null )
		{
			mDialogMgrScript_ = mDialogMgr.GetComponent<DialogMgr>();
		}

		// GameObject.Find returns only active objects, so these buttons must be active when Start
		// runs.
		mHeartButton_ = GameObject.Find( "HeartButton" );
		mBulletButton_ = GameObject.Find( "BulletButton" );
		mHeartMaxButton_ = GameObject.Find( "HeartMaxButton" );
		mBulletMaxButton_ = GameObject.Find( "BulletMaxButton" );
		mStaminaInfButton_ = GameObject.Find( "StaminaInfButton" );

		// In this class the price display is refreshed only here, from UpdatePrices and after each
		// purchase path.
		this.updatePrices_();

		// Bgm In Game.
		if( !SoundMgr.Instance.isBgmPlaying() )
		{
			// A track already playing from the previous scene is left running rather than
			// restarted.
			SoundMgr.Instance.playBgm( Common.Const.BGM.Map );
		}
	}

    // Update is called once per frame
    void Update ()
	{
		// The result is popped every frame even though it is not used, so a dialog result never
		// lingers in the queue; a shop with no dialog manager, which Start allows, has none to pop.
		DialogMgr.Result dlgResult = ( mDialogMgrScript_ != null ) ? mDialogMgrScript_.popResult() : DialogMgr.Result.None;

		switch( mState_ )
		{
		case State.Wait:
			{
				// Escape acts as the back button only in Wait; State.TransitScene has no case, so
				// input is ignored there.
				if( Input.GetKeyDown( KeyCode.Escape ) )
				{
					this.onClickBackButton();
				}
			}
			break;
		}
	}

	/** Used for inspector(context menu). */
	[ContextMenu( "UpdatePrices" )]
	public void UpdatePrices()
	{
		// For use from the editor; it relies on the button fields Start fills.
		this.updatePrices_();
	}



	//	====================================================
	//	private method

	private void updatePrices_()
	{
		//	ハートの購入状態更新


		int coinNum = SaveDataMgr.Instance.CoinNum;

		// Levels index the cost tables by next level: at level 2 the next heart costs
		// cPlayerHeartCost[3].
		int plyHeartLv = SaveDataMgr.Instance.PlayerHeartNumLv;

		// コインによる個数アップ
		Text heartNumLvText = mHeartButton_.transform.Find( "Content" ).Find( "Price" ).GetComponent<Text>();
		Image heartNumLvImg = mHeartButton_.GetComponent<Image>();

		// 個数マックス
		Text heartMaxText = mHeartMaxButton_.transform.Find( "Content" ).Find( "Price" ).GetComponent<Text>();
		Image heartMaxImg = mHeartMaxButton_.GetComponent<Image>();

		// At the top level the coin price is hidden and both heart buttons stop taking clicks,
		// since the store product has nothing left to add.
		if( plyHeartLv == Common.Const.cPlayerHeartNumLvMax )
		{
			// コインによる個数アップ
			heartNumLvText.gameObject.SetActive( false );
			heartNumLvImg.raycastTarget = heartMaxImg.raycastTarget = false; // Btnを押せないようにする

			// 個数マックス
			heartMaxText.gameObject.SetActive( false );
		}
		else
		{
			// コインによる個数アップ
			int cost = Common.Const.cPlayerHeartCost[plyHeartLv+1];
			heartNumLvText.text = TranslateManager.Instance.GetText( "game_coin_x" ) + cost;
			// Clickable only when coins cover the cost: with 90 coins and a cost of 100 this is
			// false and the button is greyed below.
			heartNumLvImg.raycastTarget = coinNum >= cost;

			// 個数マックス
			heartMaxText.text = SingletonMgr.Instance.PurchaserInstance.GetProductPrice( EStoreProduct.maximizeLife );
		}

		// レイキャスト機能を消すとBtn色変わらないので、Image色も変更しておく
		if( heartNumLvImg.raycastTarget == false )
		{
			// Removing the raycast target leaves the button tint alone, so the button, its coin
			// icon and its content image are all set to mid grey by hand.
			heartNumLvImg.color = new Color( 0.5f, 0.5f, 0.5f );
			Transform heartNumLvPriceContentTr = heartNumLvImg.transform.Find( "Content" ).Find( "Price" );
			heartNumLvPriceContentTr.Find( "ImageCoin" ).GetComponent<Image>().color = heartNumLvImg.color;
			Image heartNumLvImgImage = heartNumLvImg.transform.Find( "Content" ).Find( "Image" ).GetComponent<Image>();
			heartNumLvImgImage.color = heartNumLvImg.color;
		}
		if( heartMaxImg.raycastTarget == false )
		{
			heartMaxImg.color = new Color( 0.5f, 0.5f, 0.5f );
			Transform heartMaxPriceContentTr = heartMaxImg.transform.Find( "Content" ).Find( "Price" );
			heartMaxPriceContentTr.Find( "ImageCoin" ).GetComponent<Image>().color = heartMaxImg.color;
			Image heartMaxImgContent = heartMaxImg.transform.Find( "Content" ).Find( "Image" ).GetComponent<Image>();
			heartMaxImgContent.color = heartMaxImg.color;
		}




		//	シュリケンの購入状態更新
		int plyBulletLv = SaveDataMgr.Instance.PlayerBulletNumLv;

		// コインによる個数アップ
		Text bulletNumLvText = mBulletButton_.transform.Find( "Content" ).Find( "Price" ).GetComponent<Text>();
		Image bulletNumLvImg = mBulletButton_.GetComponent<Image>();

		// 個数マックス
		Text bulletMaxText = mBulletMaxButton_.transform.Find( "Content" ).Find( "Price" ).GetComponent<Text>();
		Image bulletMaxImg = mBulletMaxButton_.GetComponent<Image>();

		// Same rules as the heart row, using the shuriken level, max and cost table.
		if( plyBulletLv == Common.Const.cPlayerBulletNumLvMax )
		{
			// コインによる個数アップ
			bulletNumLvText.gameObject.SetActive( false );
			bulletNumLvImg.raycastTarget = bulletMaxImg.raycastTarget = false; // Btnを押せないようにする

			// 個数マックス
			bulletMaxText.gameObject.SetActive( false );
		}
		else
		{
			// コインによる個数アップ
			int cost = Common.Const.cPlayerBulletCost[plyBulletLv+1];
			bulletNumLvText.text = TranslateManager.Instance.GetText( "game_coin_x" ) + cost;
			bulletNumLvImg.raycastTarget = coinNum >= cost;

			// 個数マックス
			bulletMaxText.text = SingletonMgr.Instance.PurchaserInstance.GetProductPrice( EStoreProduct.maximizeShuriken );
		}

		// レイキャスト機能を消すとBtn色変わらないので、Image色も変更しておく
		if( bulletNumLvImg.raycastTarget == false )
		{
			bulletNumLvImg.color = new Color( 0.5f, 0.5f, 0.5f );
			Transform bulletNumLvPriceContentTr = bulletNumLvImg.transform.Find( "Content" ).Find( "Price" );
			bulletNumLvPriceContentTr.Find( "ImageCoin" ).GetComponent<Image>().color = bulletNumLvImg.color;
			Image bulletNumLvImgImage = bulletNumLvImg.transform.Find( "Content" ).Find( "Image" ).GetComponent<Image>();
			bulletNumLvImgImage.color = bulletNumLvImg.color;
		}
		if( bulletMaxImg.raycastTarget == false )
		{
			bulletMaxImg.color = new Color( 0.5f, 0.5f, 0.5f );
			Transform bulletMaxPriceContentTr = bulletMaxImg.transform.Find( "Content" ).Find( "Price" );
			bulletMaxPriceContentTr.Find( "ImageCoin" ).GetComponent<Image>().color = bulletMaxImg.color;
			Image bulletMaxImgContent = bulletMaxImg.transform.Find( "Content" ).Find( "Image" ).GetComponent<Image>();
			bulletMaxImgContent.color = bulletMaxImg.color;
		}



		//	スタミナのアップ

		Text staminaInfText = mStaminaInfButton_.transform.Find( "Content" ).Find( "Price" ).GetComponent<Text>();
		Image staminaInfImg = mStaminaInfButton_.GetComponent<Image>();
		// Infinite stamina comes from the noAds product, so once the flag is set its price is
		// hidden and the button blocked.
		if( SaveDataMgr.Instance.IsStaminaInf )
		{
			staminaInfText.gameObject.SetActive( false );
			staminaInfImg.raycastTarget = false;
		}
		else
		{
			staminaInfText.text = SingletonMgr.Instance.PurchaserInstance.GetProductPrice( EStoreProduct.noAds );
		}

		// レイキャスト機能を消すとBtn色変わらないので、Image色も変更しておく
		if( staminaInfImg.raycastTarget == false )
		{
			staminaInfImg.color = new Color( 0.5f, 0.5f, 0.5f );
			Transform staminaInfPriceContentTr = staminaInfImg.transform.Find( "Content" ).Find( "Price" );
			staminaInfPriceContentTr.Find( "ImageCoin" ).GetComponent<Image>().color = staminaInfImg.color;
			Image staminaInfImgContent = staminaInfImg.transform.Find( "Content" ).Find( "Image" ).GetComponent<Image>();
			staminaInfImgContent.color = staminaInfImg.color;
		}
	}

	/// <summary>
	/// Checks level and coins again instead of trusting the button state. Order: raise the level,
	/// take the coins, save, then refresh prices, heart icons and coin display, and play the sound.
	/// </summary>
	public void onClickHeartButton()
	{
		int coinNum = SaveDataMgr.Instance.CoinNum;
		int plyHeartLv = SaveDataMgr.Instance.PlayerHeartNumLv;
		if( plyHeartLv == Common.Const.cPlayerHeartNumLvMax )
		{
			return;
		}
		// Same next-level index as in updatePrices_, so the charged cost matches the shown price.
		int cost = Common.Const.cPlayerHeartCost[plyHeartLv+1];
		if( coinNum < cost )
		{
			return;
		}

		//	アップグレード

		SaveDataMgr.Instance.addPlayerHeartNumLv( 1 );
		// コイン表示も更新しないとだめ。

		SaveDataMgr.Instance.addCoinNum( -cost ); // お金を減らす

		// 保存
		SaveDataMgr.Instance.save();

		// 表示を更新
		this.updatePrices_();

		// ハートの表示を更新
		GameObject.Find( "UIHearts" ).GetComponent<UIHeart>().updateIcons();

		// コインの表示を更新
		GameObject.Find( "UICoin" ).GetComponent<UICoin>().updateCoinNum();

		// SE 再生
		SoundMgr.Instance.playSE( Common.Const.SE.ShopPurchase );
	}

	/// <summary>
	/// Mirrors onClickHeartButton for shurikens, with the shuriken level, cost table and HUD.
	/// </summary>
	public void onClickBulletButton()
	{
		int coinNum = SaveDataMgr.Instance.CoinNum;
		int plyBulletLv = SaveDataMgr.Instance.PlayerBulletNumLv;
		if( plyBulletLv == Common.Const.cPlayerBulletNumLvMax )
		{
			return;
		}
		int cost = Common.Const.cPlayerBulletCost[plyBulletLv+1];
		if( coinNum < cost )
		{
			return;
		}

		//	アップグレード

		SaveDataMgr.Instance.addPlayerBulletNumLv( 1 );

		SaveDataMgr.Instance.addCoinNum( -cost ); // お金を減らす

		// 保存
		SaveDataMgr.Instance.save();

		// 表示を更新
		this.updatePrices_();

		// シュリケンの表示を更新
		GameObject.Find( "UIBullets" ).GetComponent<UIBullet>().updateIcons();

		// コインの表示を更新
		GameObject.Find( "UICoin" ).GetComponent<UICoin>().updateCoinNum();

		// SE 再生
		SoundMgr.Instance.playSE( Common.Const.SE.ShopPurchase );
	}

	/// <summary>
	/// Only starts the store purchase; save data is changed in makeLifeMax.
	/// </summary>
	public void onClickHeartMaxButton()
	{
		SingletonMgr.Instance.PurchaserInstance.Buy( EStoreProduct.maximizeLife );
	}

	public void makeLifeMax()
	{
		// The amount added is the maximum level itself; updatePrices_ treats the row as bought out
		// only when the stored level equals cPlayerHeartNumLvMax.
		SaveDataMgr.Instance.addPlayerHeartNumLv( Common.Const.cPlayerHeartNumLvMax ); // レベル最大までアップ
		SaveDataMgr.Instance.setHeartMaxPurchased();

		SaveDataMgr.Instance.save();	// 保存

		// No coins are spent here, so only the prices and heart icons are refreshed, not the coin
		// display.
		this.updatePrices_();	// 表示を更新

		GameObject.Find( "UIHearts" ).GetComponent<UIHeart>().updateIcons(); // ハートの表示を更新

		// SE 再生
		SoundMgr.Instance.playSE( Common.Const.SE.ShopPurchase );
	}

	public void onClickBulletMaxButton()
	{
		SingletonMgr.Instance.PurchaserInstance.Buy( EStoreProduct.maximizeShuriken );
	}

	public void makeShurikenMax()
	{
		// As in makeLifeMax, the maximum level is passed as the amount to add.
		SaveDataMgr.Instance.addPlayerBulletNumLv( Common.Const.cPlayerBulletNumLvMax ); // レベル最大までアップ
		SaveDataMgr.Instance.setBulletMaxPurchased();

		SaveDataMgr.Instance.save();	// 保存

		this.updatePrices_();	// 表示を更新

		GameObject.Find( "UIBullets" ).GetComponent<UIBullet>().updateIcons(); // シュリケンの表示を更新

		// SE 再生
		SoundMgr.Instance.playSE( Common.Const.SE.ShopPurchase );
	}

	public void onClickInfStaminaButton()
	{
		SingletonMgr.Instance.PurchaserInstance.Buy( EStoreProduct.noAds );
	}

	public void makeNoAdsAndStaminaInf()
	{
		// Sets both flags before saving, so one purchase removes ads and grants infinite stamina
		// together.
		SaveDataMgr.Instance.setStaminaInf();
		SaveDataMgr.Instance.setAdsDisable();

		SaveDataMgr.Instance.save();	// 保存

		this.updatePrices_(); // 表示を更新

		// Hides the banner now rather than waiting for a screen that checks IsAdsDisable.
		AdListener.Instance.HideBanner();

		// SE 再生
		SoundMgr.Instance.playSE( Common.Const.SE.ShopPurchase );
	}

	public void onClickRestoreContentsButon()
	{
		SingletonMgr.Instance.PurchaserInstance.RestorePurchases();
	}

	/// <summary>
	/// The check and the state change below make the scene change and click sound happen once, even
	/// when Escape and the button both fire.
	/// </summary>
	public void onClickBackButton()
	{
		if( mState_ != State.Wait )
		{
			return;
		}

		SceneMgr.Instance.transitToLevelSelectScene( false, false );

		// SE 再生
		SoundMgr.Instance.playSE( Common.Const.SE.DialogClick );

		mState_ = State.TransitScene;
	}
}
