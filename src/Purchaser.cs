/*
 * Wraps Unity IAP for three non-consumable products. InitializePurchasing registers every ID in
 * nonConsumableProductIDs with a ConfigurationBuilder, then passes this component to
 * UnityPurchasing.Initialize. The store answers through OnInitialized, which stores the controller
 * and extension provider in static fields, or through OnInitializeFailed, which retries. Buy,
 * IsPurchased and GetProductPrice turn an EStoreProduct into an ID by its ordinal. ProcessPurchase
 * maps a bought ID back to the enum and grants the reward through ShopMgr in the scene.
 * CommonDialogManager shows a loading dialog while a purchase runs and replaces it with the
 * outcome.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;

public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Public key handed to the Google Play configuration in initializePurchasing; assigned in the
    /// Inspector.
    /// </summary>
    [SerializeField]
    private string googlePublicKey;

    /// <summary>
    /// Entry point for callers; it does the same as InitializePurchasing.
    /// </summary>
    public void init()
    {
        InitializePurchasing();
    }

	//StoreContorollerとStoreListenerのインスタンス格納用
	private static IStoreController          storeController = null;          //Purchasingシステム
	private static IExtensionProvider       storeExtensionProvider = null;   //ハードウェア	

	//各ストア毎の商品ごとのIDを定義する
	public static string[] nonConsumableProductIDs = new string[] {
		"product_maximize_life_soraoshot",
		"product_maximize_shuriken_soraoshot",
		"product_no_ads_soraoshot",
	};

    /// <summary>
	/// Apple固有のAPI
	/// </summary>
	private IAppleExtensions m_AppleExtensions;
    /// <summary>
    /// True only on an Android player whose module is set to the Google Play store.
    /// </summary>
    private bool m_IsGooglePlayStoreSelected;


	/// <summary>
	/// StandardPurchasingModule.Instance()
	/// ConfigurationBuilder.Instance()
	/// UnityPurchasing.Initialize()のまとめたもの
	/// </summary>
    public void InitializePurchasing()
    {
        // Skips the setup once a controller exists, so repeated calls after success do nothing;
        // OnInitializeFailed re-enters here to retry.
        if (storeController == null)
        {
            Debug.Log("initializePurchasing");
            initializePurchasing();
        }
    }

	/// <summary>
	/// Purchasingシステム初期化
	/// </summary>
    void initializePurchasing()
    {
		if(IsInitialized())
        	return;

		// The standard module supplies the platform's store implementation to the builder.
		var module = StandardPurchasingModule.Instance();

		ConfigurationBuilder builder = 
				ConfigurationBuilder.Instance(module);

		//複数商品をついか
		foreach(string id in nonConsumableProductIDs){
			// Registered as NonConsumable, so the store keeps the receipt that IsPurchased checks
			// through hasReceipt.
			builder.AddProduct(id, ProductType.NonConsumable);
		}
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(googlePublicKey);

        m_IsGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android &&
            module.androidStore == AndroidStore.GooglePlay;

        // Runs asynchronously; the result arrives later at OnInitialized or OnInitializeFailed on
        // this object.
        UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// 初期化できたかどうか
	/// </summary>
    public bool IsInitialized()
    {
      		return (storeController != null &&
			        storeExtensionProvider != null );
    }

	/// <summary>
	/// p must be below EStoreProduct.Num, which is the array length and not a product.
	/// </summary>
	public void Buy(EStoreProduct p)
	{
		Debug.Log("Buy" + p.ToString());
		buyProductID(nonConsumableProductIDs[(int)p]);
	}

	/// <summary>
	/// Returns false before initialization; after it, ownership is read from the product's stored
	/// receipt.
	/// </summary>
	public bool IsPurchased(EStoreProduct p){
		if (storeController == null)
			return false;
		Product product = storeController.products.WithID(nonConsumableProductIDs[(int)p]);
		return product.hasReceipt;
    }
    
	/// <summary>
	/// Before initialization this returns fixed placeholder text instead of a price; after it, the
	/// store's localized price string.
	/// </summary>
	public string GetProductPrice(EStoreProduct p){
		if (storeController == null)
			return "can't get price";
		Product product = storeController.products.WithID(nonConsumableProductIDs[(int)p]);
		return product.metadata.localizedPriceString;
    }


	/// <summary>
	/// Each failed check shows a notation dialog and returns. On success a loading dialog opens,
	/// InitiatePurchase starts, and the outcome arrives at ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	void buyProductID(string productId)
	{
		Debug.Log("BuyProduct " + productId);

		// Only logs here; the player sees no dialog if the store is not ready.
		if(!IsInitialized()){
			Debug.Log("BuyProductID FAIL. Not initialized.");
			return;
    	}

		Product product = storeController.products.WithID(productId);
		if(product == null || !product.availableToPurchase){
			ELDETEC.CommonDialogManager.Instance.SetDialog(
				ELDETEC.TranslateManager.Instance.GetText("40006"), null);
			ELDETEC.CommonDialogManager.Instance.EnterNotationDialog(true);
			Debug.Log("The product isn't available.");
			return;
		}

		if(hasNetworkConnection() == false){
			ELDETEC.CommonDialogManager.Instance.SetDialog(
				ELDETEC.TranslateManager.Instance.GetText("40007"), null);
			ELDETEC.CommonDialogManager.Instance.EnterNotationDialog(true);
			Debug.Log("No Network.");
			return;
		}

		// The loading dialog stays open until ProcessPurchase calls ExitDialog or OnPurchaseFailed
		// replaces it.
		ELDETEC.CommonDialogManager.Instance.SetDialog(
			ELDETEC.TranslateManager.Instance.GetText("40005"), null);
		ELDETEC.CommonDialogManager.Instance.EnterLoadingDialog(true);
		//購入処理開始
		storeController.InitiatePurchase(product);		
	}

	/// <summary>
	/// Restores only on iPhone and macOS players; other platforms log and return.
	/// </summary>
	public void RestorePurchases(){
		if(!IsInitialized()){
			Debug.Log("RestorePurchases FAIL. Not initialized." + storeController + "," + storeExtensionProvider);
			return;
		}
		//ネットワークがつながっているか
		if(!hasNetworkConnection()){
			Debug.Log("No Network Connection");
			return;
		}

		//復元処理
		if (Application.platform == RuntimePlatform.IPhonePlayer  || 
                Application.platform == RuntimePlatform.OSXPlayer ){
			Debug.Log("RestorePurchases started ...");

            // m_AppleExtensions is assigned in OnInitialized, which the IsInitialized check above
            // guarantees has run. The callback only logs the result flag.
            m_AppleExtensions.RestoreTransactions(
				new Action<bool>(
					(bool result) => {
						Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
					}));
		}
		else{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	// ネットつながってるかどうか。つながってたらtrue
	// NOTE: Disregards connection is to internet
	//       Use only to early-out on flow logic.
	private static bool hasNetworkConnection()
	{
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}

	/// <summary>
	/// Counts failed initializations; OnInitializeFailed increments it on each failure.
	/// </summary>
	protected int initFailWatchdog;

	//実際にStoreと接続出来たら呼ばれるメソッド
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions){
        // キャンセルできる決済ハンドラを追加
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        // OnDeferred only logs the deferred product ID.
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

		Debug.Log("OnInitialized: PASS");
		//初期化完了
		storeController = controller;
		// From here on IsInitialized returns true.
		storeExtensionProvider = extensions;

		// If a ShopMgr object exists in the current scene, its prices refresh now that store
		// metadata is loaded; otherwise nothing happens.
		GameObject shopMgrObj = GameObject.Find("ShopMgr");
		if(shopMgrObj != null){
			//シーンが見つかったら読み込む
			ShopMgr shop = shopMgrObj.GetComponent<ShopMgr>();
			shop.UpdatePrices();
		}
	}

	//失敗したら呼ばれるメソッド
	public void OnInitializeFailed(InitializationFailureReason error){
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

		// Post-increment compares the old value: values 0 through 99 retry, so after 100 retries
		// the 101st failure and every later one only logs.
		if (initFailWatchdog++ < 100) {
			InitializePurchasing();
		}
		else {
			Debug.Log("Tried 100 times to initialize IAP store without success.");
		}
	}

	//購入処理の終わり
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args){
		// Matches the bought ID against every known ID by ordinal comparison. An ID that matches
		// none skips the reward but is still reported Complete.
		for (int i=0; i<(int)EStoreProduct.Num; i++) {
			string sProductID = nonConsumableProductIDs [i];
			if (String.Equals(args.purchasedProduct.definition.id, sProductID, StringComparison.Ordinal)) {
				//処理
				switch ((EStoreProduct)i) {
				case EStoreProduct.maximizeLife:
					GameObject.Find ("ShopMgr").GetComponent<ShopMgr> ().makeLifeMax ();
					break;
				case EStoreProduct.maximizeShuriken:
					GameObject.Find ("ShopMgr").GetComponent<ShopMgr> ().makeShurikenMax ();
					break;
				case EStoreProduct.noAds:
					GameObject.Find ("ShopMgr").GetComponent<ShopMgr> ().makeNoAdsAndStaminaInf ();
					break;
				}
				// Closes the loading dialog opened in buyProductID.
				ELDETEC.CommonDialogManager.Instance.ExitDialog ();
				Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
				// This break leaves the for loop, since the switch was already left by its own
				// break.
				break;//次の処理へ
			}
		}

		//処理が終わった時のアクション
		//PurchaseProcessingResult.Complete -> 終了
		//PurchaseProcessingResult.Pending -> 終了しない。一定時間おきに再確認される
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Replaces the loading dialog with a failure notice when the store is initialized.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason){
		if(!IsInitialized()){
			Debug.Log("OnPurchaseFailed. Not initialized.");
			return;
		}
		
		ELDETEC.CommonDialogManager.Instance.SetDialog(
			ELDETEC.TranslateManager.Instance.GetText("40008"), null);
		ELDETEC.CommonDialogManager.Instance.EnterNotationDialog(true);
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

    /// <summary>
    /// Registered in OnInitialized; only logs.
    /// </summary>
    private void OnDeferred(Product item) {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }
}

//ストア商品：並びはPurchaser.nonConsumableProductIDsと同じ
public enum EStoreProduct
{
	maximizeLife,
	maximizeShuriken,
	noAds,
	/// <summary>
	/// Num equals the product count and bounds the loop in ProcessPurchase; it is not a product and
	/// must stay last.
	/// </summary>
	Num
}
