using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Title tap handler: press hides the prompt, release changes scene; a long press in debug builds
/// opens level select.
/// </summary>
public class TitleSeq : MonoBehaviour
{
	//	====================================================
	//	member

	bool mIsTapped_;
	int mTappedFrame_;
	GameObject mInstText_;


	// Start is called before the first frame update
	void Start()
	{
		// Title Bgm開始
		if( !SoundMgr.Instance.isBgmPlaying() )
		{
			SoundMgr.Instance.playBgm( Common.Const.BGM.Map );
		}
	}

	// Update is called once per frame
	void Update()
	{
		if( !mIsTapped_ )
		{
			// ボタン押されたらその状態を保存してメッセージ非表示
			if( Input.GetMouseButtonDown( 0 ) )
			{
				mIsTapped_ = true;
				mTappedFrame_ = 0;
				GameObject.Find( "InstText" ).SetActive( false );
			}
		}
		else if( mIsTapped_ )
		{
			// 放されたらシーン遷移
			if( Input.GetMouseButtonUp( 0 ) )
			{
				SoundMgr.Instance.playSE( Common.Const.SE.GameClear );

				// First play goes to the prologue; saving here stores that the first play has
				// happened.
				if( SaveDataMgr.Instance.Is1stPlay )
				{
					SceneMgr.Instance.transitScene( "Prologue", false, true ); 
					SaveDataMgr.Instance.save();
				}
				else
				{
					SceneMgr.Instance.transitScene( "Map", false, false );
				}
			}
			else if( UnityEngine.Debug.isDebugBuild )
			{
				// Develop Mode.
				if( ++mTappedFrame_ == Application.targetFrameRate * 3 ) // 3秒間押したら
				{
					SceneMgr.Instance.transitScene( "DevLevelSelect", false, true );
				}
			}
		}
	}

	/// <summary>
	/// Runs again when TitleMgr re-enables this after pause, clearing a press that began before the
	/// pause.
	/// </summary>
	void OnEnable()
	{
		mIsTapped_ = false;
		// Kept from the first call: Find skips the prompt while a press before the pause hides it.
		if( mInstText_ == null ) mInstText_ = GameObject.Find( "InstText" );
		mInstText_.SetActive( true );
	}
}
