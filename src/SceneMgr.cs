/*
 * Runs scene changes as a frame-counted fade through a full-screen sprite. transitScene pauses
 * time, stops the BGM and disables the scene managers. Update then raises the sprite's alpha over
 * five frames, loads the next scene, lowers the alpha again and restores the time scale. It also
 * remembers the previous scene and the last level-select scene so callers can return to them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;  //シーン変更時に必要

public class SceneMgr : MonoBehaviour {
	
	//フェードフレーム数
	private static readonly int cFrameMax = 5;

	//SpriteRenderer型の変数mSprite_を宣言
	private SpriteRenderer mSprite_;

	//State型の変数mState_を宣言
	private State mState_;
	private enum State {
		Wait,
		FadeOut,
		FadeIn
	}
	
	//初期化
	public void init(){
		mSprite_ = GetComponent<SpriteRenderer> ();	//ゲームオブジェクトから取得しmSprite_に格納
		mSprite_.color = new Color (0, 0, 0, 0);	//色を(0,0,0)透明度0に設定

        //最新のレベル選択シーン情報を初期化
        if(SceneManager.GetActiveScene().name == "Map" || SceneManager.GetActiveScene().name == "DevLevelSelect")
        {
            mLastLevelSelectSceneName_ = SceneManager.GetActiveScene().name;
        }
	}
	
	// Update is called once per frame
	void Update () {
		switch (mState_) {
			case State.FadeOut:
				//fadeOut
				if (++mFrame == cFrameMax) {
					// An interstitial is requested only for transits that asked for one, and only
					// when ads are not disabled in save data.
					if(mIsShowInterstitial_ && !SaveDataMgr.Instance.IsAdsDisable)
					{
						//AdListenerが無ければインスタンス化に失敗しているので表示しない
						if(ELDETEC.AdListener.Instance != null)
						{
							ELDETEC.AdListener.Instance.ShowInterstitialByRate();
						}
					}
					// This component survives the load because it sits under SingletonMgr's
					// object, which is kept with DontDestroyOnLoad.
					SceneManager.LoadScene (mNextSceneName_);
					Resources.UnloadUnusedAssets ();
					mState_ = State.FadeIn;
				}
				// Alpha follows mFrame / 5, giving 0.2, 0.4 and so on up to 1.0 on the load frame.
				// Update keeps running while timeScale is 0, so the frame-counted fade still
				// advances.
				mSprite_.color = new Color (mSprite_.color.r, mSprite_.color.g ,mSprite_.color.b, (float)mFrame / cFrameMax); 
				//color.aは順番に[r, g, b, a]のaの値		 (float)mFrame / cFrameMax
				break;
			case State.FadeIn:
				//if文内の--mframeが0になれば実行
				if (--mFrame == 0) {
					// mFrame counts back through 4, 3, 2, 1 and 0, so the fade-in mirrors the
					// fade-out before time resumes.
					mState_ = State.Wait;
					Time.timeScale = Common.Const.cTimeScale_Default;
				}
				mSprite_.color = new Color (mSprite_.color.r, mSprite_.color.g ,mSprite_.color.b, (float)mFrame / cFrameMax); 
				break;
			default:
				break;
		}
	}

	//enableをオフにしているスクリプトは、Startが呼ばれても起動しないからmgrを参照すると
	//遷移するシーンにそのmgrが存在しないためエラーになるので、スクリプトをオフにしておく
	//GameMgrスクリプトを無効にしてStartを起動させないようにしている
	private void disableMgrs_()
	{
		//disable GameMgr
		GameObject gameMgr = GameObject.Find ("GameMgr");
		if (gameMgr != null) {
			gameMgr.GetComponent<GameMgr> ().enabled = false;
		}
		
		//disable EnemyMgr
		GameObject enemyMgr = GameObject.Find ("EnemyMgr");
		if (enemyMgr != null) {
			enemyMgr.GetComponent<EnemyMgr> ().enabled = false;
		}

		//disable MapMgr
		GameObject mapMgr = GameObject.Find ("MapMgr");
		if (mapMgr != null) {
			mapMgr.GetComponent<MapMgr> ().enabled = false;
		}
	}

	//SceneMgrにアクセス(GameMgrからのアクセス時使用)
	public static SceneMgr Instance { get { return SingletonMgr.Instance.SceneMgrInstance; } }
	
	//シーン変更
	//次のシーン名をstring型で引数に取り
	//広告表示のフラグをbool型で引数に取る
	//広告表示はステージを始める時、止めるボタンを押した時
	//bgmを止めるフラグをbool型で引数に取る
	public void transitScene(string nextSceneName, bool isShowInterstitial, bool isStopBgm){
		//FadeIn/Out中はreturn
		if (mState_ != State.Wait) {
			// Requests made during a fade are dropped, so a second click cannot start another
			// transit.
			return;
		}

		//ポーズ→もう一回⇔クリア時、ゲームシーンに戻るとき対応
		mPrevSceneName_ = SceneManager.GetActiveScene ().name;	
		mNextSceneName_ = nextSceneName;	//引数で取ったシーン名をmNextSceneName_に代入
		
		//最新のレベル選択シーン情報を更新
		if(nextSceneName == "Map" || nextSceneName == "DevLevelSelect")
		{
			mLastLevelSelectSceneName_ = nextSceneName;
		}

		mState_ = State.FadeOut;

		//経過フレームに0を入れる
		mFrame = 0;
		// Game time stays paused for the whole fade and is restored only when the fade-in reaches
		// zero.
		Time.timeScale = Common.Const.cTimeScale_Pause;	//時間の進み方を止める

		//引数で取った広告表示フラグを格納
		mIsShowInterstitial_ = isShowInterstitial;

		// The BGM fades over the same five frames as the screen.
		if(isStopBgm){
			//読み込み時に止めてもbgmが再生される場合がある為
			//フェードフレーム分かけてフェードアウトさせて音源を止めている
			SoundMgr.Instance.stopBgm (SceneMgr.cFrameMax);
		}

		//各シーンのprefabのMgrを止める
		disableMgrs_ ();
	}
	//ひとつ前のシーンへ戻る
	public void transitToPrevScene(bool isShowInterstitial, bool isStopBgm){
		if (isExistPrevScene ()) {
			transitScene (mPrevSceneName_, isShowInterstitial, isStopBgm);
		}
	}
	//最終レベル選択シーンに移動
	//引数:広告を表示するかしないのか
	public void transitToLevelSelectScene(bool isShowInterstitial, bool isStopBgm){
		transitScene (mLastLevelSelectSceneName_, isShowInterstitial, isStopBgm);
	}
	//ひとつ前のシーンが存在しているか確認
	public bool isExistPrevScene(){
		return mPrevSceneName_ != string.Empty;
	}
    //ひとつ前のシーンの名前が取得
	public string getPrevSceneName(){
		return mPrevSceneName_;
	}

	private string mPrevSceneName_ = string.Empty;	//前のシーン名：初期化で空に
	private string mNextSceneName_ = string.Empty;	//次のシーン名：初期化で空に

    /// <summary>
    /// Defaults to Map; init and transitScene replace it whenever Map or DevLevelSelect is active
    /// or targeted.
    /// </summary>
    private string mLastLevelSelectSceneName_ = "Map"; //最後に遷移したレベルセレクトシーン

	private int mFrame;		//フレーム

	private bool mIsShowInterstitial_;	//広告(Interstitial)を表示するか
}
