/*
 * Owns the persistent managers. On the surviving singleton's Awake it looks up the five child
 * objects by name and initializes each manager. It then copies the saved master volumes into
 * SoundMgr.
 */
using UnityEngine;

//SingletonMonoBehaviourを継承するクラスなのでシーン内にSingletonMgrインスタンスは
//1つだけなので全てのマネージャの変数格納管理者である
public class SingletonMgr : SingletonMonoBehaviour<SingletonMgr> {
	
	private ConfigMgr mConfigMgr_;		//コンフィグ管理者
	private SaveDataMgr mSaveDataMgr_;	//セーブデータ管理者
	private SceneMgr mSceneMgr_;		//シーン管理者
	private SoundMgr mSoundMgr_;		//サウンド管理者
	private Purchaser mPurchaser_;		//購入者
	
	//mConfigMgr_を返す
	public ConfigMgr ConfigMgrInstance {
		get { return mConfigMgr_; }
	}
	
	//mSaveDataMgr_を返す
	public SaveDataMgr SaveDataMgrInstance {
		get { return mSaveDataMgr_; }
	}

	//mSceneMgr_を返す
	public SceneMgr SceneMgrInstance {
		get { return mSceneMgr_; }
	}

	//mSoundMgr_を返す
	public SoundMgr SoundMgrInstance {
		get { return mSoundMgr_; }
	}

	//mPurchaser_を返す
	public Purchaser PurchaserInstance {
		get { return mPurchaser_; }
	}

	//初期化
	protected override void doAwakeSingleton_(){
		//GameObjectから取得し格納
		mConfigMgr_ = gameObject.transform.Find ("ConfigMgr").GetComponent<ConfigMgr> ();
		// A missing child makes transform.Find return null, and the GetComponent call on it throws
		// during Awake.
		mSaveDataMgr_ = gameObject.transform.Find ("SaveDataMgr").GetComponent<SaveDataMgr> ();
		mSceneMgr_ = gameObject.transform.Find ("SceneMgr").GetComponent<SceneMgr> ();
		mSoundMgr_ = gameObject.transform.Find ("SoundMgr").GetComponent<SoundMgr> ();
		mPurchaser_ = gameObject.transform.Find ("Purchaser").GetComponent<Purchaser> ();

		//各マネージャを初期化
		mConfigMgr_.init ();
		mSaveDataMgr_.init ();
		mSceneMgr_.init ();
		mSoundMgr_.init ();
		mPurchaser_.init ();

		//プレイヤー設定を初期化(マスタボリュームをセーブデータから持ってくる
		SoundMgr.Instance.BgmMasterVolume = mSaveDataMgr_.BgmMasterVolume;
		// SoundMgr.Instance resolves to the mSoundMgr_ set above. Setting SeMasterVolume walks the
		// AudioSources created in SoundMgr.init, so this copy must come after the init calls.
		SoundMgr.Instance.SeMasterVolume = mSaveDataMgr_.SeMasterVolume;
	}

	// Use this for initialization
	void Start () {
	
	}
}
