/*
 * Runs the title screen: loads and applies texts, hides the banner when ads are disabled, shows
 * the logo for the configured language, and turns on Firebase Analytics once dependencies are
 * available, fixing them first if needed. Escape toggles a pause dialog that stops time and
 * disables TitleSeq. While paused, Update reads the dialog result: ClickAlt1Btn quits and any
 * other result resumes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase;
using ELDETEC;

public class TitleMgr : MonoBehaviour
{
	//	====================================================
	//	Inspector material

	// パウズ時に有効にするオブジェクト
	public GameObject mDialogMgr;

	// パウズ用ダイアログ
	DialogMgr mDialogMgrScript_;



	//	====================================================
	//	member

	private bool mIsPause_ = false;
	/// <summary>
	/// Holds UnavailableOther until Start checks it.
	/// </summary>
	private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;



	//	====================================================
	//	public method

	void Awake()
	{
		TranslateManager.Instance.Read( "Texts/game_texts" );
	}

	void Start()
	{
		TranslateManager.Instance.ApplyAllUIText();
		// ダイアログ
		if( mDialogMgr != null )
		{
			mDialogMgrScript_ = mDialogMgr.GetComponent<DialogMgr>();
		}

		if( SaveDataMgr.Instance.IsAdsDisable )
		{
			AdListener.Instance.HideBanner();
		}

		// ロゴの言語切り替え
		if( ELDETEC.Config.Language == SystemLanguage.Japanese )
		{
			// Find returns only active objects; hiding one logo leaves the other shown.
			GameObject.Find( "Logo_En" ).SetActive( false );
		}
		else
		{
			GameObject.Find( "Logo_Jp" ).SetActive( false );
		}

		// Firebase
		dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
		if( dependencyStatus != Firebase.DependencyStatus.Available )
		{
			Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith( task => {
				// Checked again after the fix task ends, instead of relying on the task's result.
				dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
				if( dependencyStatus == Firebase.DependencyStatus.Available )
				{
					InitializeFirebase();
				}
				else
				{
					Debug.LogError( "Could not resolve all Firebase dependencies: " + dependencyStatus );
				}
			} );
		}
		else
		{
			InitializeFirebase();
		}
	}

	void InitializeFirebase()
	{
		Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled( true );
	}

	// Update is called once per frame
	void Update()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			// Escape while paused resumes at once, without reading the dialog result for that
			// frame.
			this.pause_( ! mIsPause_ );
		}
		else if( mIsPause_ )
		{
			// ダイアログのボタン操作からの返り値を取得
			DialogMgr.Result result = mDialogMgrScript_.popResult();
			switch( result )
			{
			case DialogMgr.Result.None:
				break;
			case DialogMgr.Result.ClickAlt1Btn:
				Application.Quit();
				break;
			default:
				// Any result other than None and ClickAlt1Btn, for example a cancel button,
				// resumes.
				this.pause_( false );
				break;
			}
		}
	}

	private void pause_( bool isPause )
	{
		mIsPause_ = isPause;

		if( isPause )
		{
			Debug.Log( "TitleMgrScript.Pause( true )" );

			mDialogMgr.SetActive( true );
			mDialogMgrScript_.setupAlt1(
				TranslateManager.Instance.GetText( "game_dlg_exit" ),
				TranslateManager.Instance.GetText( "cmn_exit" ) );

			// 時間を止める
			Time.timeScale = Common.Const.cTimeScale_Pause;

			// タイトルの操作を無効にする
			GameObject titleSeq = GameObject.Find( "TitleSeq" );
			if( titleSeq != null )
			{
				// Stops title taps from changing scene behind the dialog. Re-enabling it runs its
				// OnEnable, which clears the tap and shows the prompt again.
				titleSeq.GetComponent<TitleSeq>().enabled = false;
			}
		}
		else
		{
			Debug.Log( "TitleMgrScript.Pause( false )" );

			mDialogMgr.SetActive( false );

			// 時間を動かす
			Time.timeScale = Common.Const.cTimeScale_Default;

			// タイトルの操作を有効にする
			GameObject titleSeq = GameObject.Find( "TitleSeq" );
			if( titleSeq != null )
			{
				titleSeq.GetComponent<TitleSeq>().enabled = true;
			}
		}
	}
}
