/*
 * Plays sound effects through a pool of 32 AudioSources and background music through
 * IntroloopPlayer. init loads clips from Resources by enum index and creates the pool. playSE
 * takes the first idle source, and the master volume setters rescale playing sources from the
 * per-channel volume stored at play time. stopBgm clears the playing flag and, for a nonzero frame
 * count, fades the track out over that many frames' worth of seconds.
 */
using UnityEngine;

//SESound
public class SoundMgr : MonoBehaviour {
	
	//シーンに配置したオーディオソースの数
	private static readonly int cSeChannelNum_ = 32;

	//SEのAudioClipを格納する変数を宣言
	private AudioClip[] mSeAudioClips_;

	//BGMのIntroloopAudioを格納する変数を宣言
	private IntroloopAudio[] mIntroLoopBgm_;

	//現在BGMを再生中か
	private bool mIsPlayingIntroLoop;

	//現在のBGMを格納
	private Common.Const.BGM currBgm;

	//SE再生に使用するオーディオソースを格納する変数
	private AudioSource[] mSeAudiosources_;

	//SEの現在の音量を入れておく箱
	private float[] mSeVolume_;

	//BGMのフェードアウトにかけるフレームを格納
	//カウント用
	private int mBgmFadeOutFrame_;
	//BGMのフェードアウトにかけるフレームを格納
	private int mBgmFadeOutFrameMax_;

	//BGMシステムの音量最大値を初期化
	private float mBgmMasterVolume_ = 1.0f;
	//SEシステムの音量最大値を初期化
	private float mSeMasterVolume_ = 1.0f;

	//BGMのシステム音量を返し
	public float BgmMasterVolume {
		get { return mBgmMasterVolume_; }
		set {
			mBgmMasterVolume_ = value;
			// The new volume reaches the current track only while one is playing; playBgm applies
			// the latest master value when a new track starts.
			if( isBgmPlaying() ) {
				applyIntroLoopVolume (mBgmMasterVolume_);
			}
		}
	}

	//SEのシステム音量を返し
	public float SeMasterVolume {
		get { return mSeMasterVolume_; }
		set {
			mSeMasterVolume_ = value;
			
			for (int i = 0; i < cSeChannelNum_; i++) {

				//オーディオが再生中であれば
				if (mSeAudiosources_ [i].isPlaying) {
					// Idle channels are skipped, and playSE sets their volume when they are next
					// used. A channel played at 0.5 under a new master of 0.8 becomes 0.4.
					mSeAudiosources_ [i].volume = mSeVolume_ [i] * mSeMasterVolume_;
				}
			}
		}
	}
	
	//引数指定した音量をBGMにセットするメソッド
	private void applyIntroLoopVolume( float v ) {
		//[currBgm]に指定した値を与えることでボリュームを変更する
		mIntroLoopBgm_ [(int)currBgm].Volume = v;

		//再生中のトラックに音量設定を反映する
		IntroloopPlayer.Instance.ApplyVolumeSettingToAllTracks();
	}

	//毎フレーム実行するメソッド
	void Update () {
		//mBgmFadeOutFrameMaxが0より大きいなら
		if (mBgmFadeOutFrameMax_ > 0) {
			//フレーム数に1を足して
			if(++mBgmFadeOutFrame_ >= mBgmFadeOutFrameMax_) {
				//mIsPlayingIntroLoopをfalseにし
				mIsPlayingIntroLoop = false;
				//mBgmFadeOutFrameMaxに0を代入
				mBgmFadeOutFrameMax_ = 0;
			}
		}
	}
	
	//初期化メソッド
	public void init () {
		//読み込むSESoundの名前を配列に格納
		string[] SENames = new string[]{
			"decision22",
			"decision3",
			"cancel2",
			"drum-japanese1",
			"decision9",
			"drum-japanese2",
			"money-drop1",
			"kotsudumi1",
			"cursor7",
			"hyoushigi1",
			"nyu2",
			"nyu3",
			"hyoushigi2",
			"chair1",
			"incorrect1",
			"clearing1",
			"puyon1",
			"japanese-chess-piece1",
			"click1",
			"knife-throw1",
			"stupid3",
			"DamageSE",
			"dash-asphalt2",
			"bucket-put1",
			"book-close1",
			"DefaultHitSE",
			"down1",
			"sword-gesture3",
			"whip-gesture1",
			"katana-clash3",
			"fuse1",
			"gun1",
			"wind1",
			"decision22",
			"strike1",
			"decision15",
			"wind2",
			"hyun1",
			"lalalala"
		};
		//mSeAudioClips_に配列の要素分の空の場所を作る
		mSeAudioClips_ = new AudioClip[(int)Common.Const.SE.Max];
		//Resourcesフォルダにある音源ファイルの参照を
		for (int i=0; i < (int)Common.Const.SE.Max; i++) {
			//Resourcesフォルダの
			mSeAudioClips_ [i] = Resources.Load ("Sounds/SE/" + SENames [i]) as AudioClip;
			//mSeAudioClips_[i]がnullかどうかを比較nullならログ出力
			if (mSeAudioClips_ [i] == null) {
				// Slot i holds the clip for SE value i, so SENames must list files in enum order
				// with at least SE.Max entries; a missing file leaves its slot null and is only
				// logged.
				Debug.LogWarning ("Not Found \"Sounds/SE/" + SENames [i] + "\".");
			}
		}

		//読み込むBGMSoundの名前を配列に格納
		string[] bgmNames = new string[]{
			"Sorao_FL4_3_ingame",
			"Sorao_FL4_2_title",
			"Sorao_FL4_1_plot"
		};
		//BGM用の配列を要素の数で生成
		mIntroLoopBgm_ = new IntroloopAudio[(int)Common.Const.BGM.Max];
		
		//要素の数分回して
		for(int i = 0; i < (int)Common.Const.BGM.Max; i++) {
			//配列に音楽ファイルの実体を格納する
			mIntroLoopBgm_[i] = Resources.Load<IntroloopAudio> ("Sounds/BGM/" + bgmNames[i]);
			
			//nullチェック
			if (mIntroLoopBgm_[i] == null) {
				// BGM uses the same indexing, so bgmNames must follow the BGM enum order.
				Debug.LogWarning ("Not Found \"Sounds/BGM/" + bgmNames[i] + "\".");
			}
		}

		//Audioソースの場所の確保スペースを
		mSeAudiosources_ = new AudioSource[cSeChannelNum_];
		//現在のSEの音量の作業スペースを
		mSeVolume_ = new float[cSeChannelNum_];

		// The sources are added to this GameObject, so the pool lives as long as the manager does.
		for (int i=0; i < cSeChannelNum_; i++) {
			//AudioSourceを要素数分追加する
			mSeAudiosources_[i] = gameObject.AddComponent <AudioSource> ();

			//オーディオの自動再生をオフ
			mSeAudiosources_[i].playOnAwake = false;

			//SEの音量を1で初期化
			mSeVolume_[i] = 1.0f;
		}
	}
	
	//SoundMgrクラスにアクセスする
	public static SoundMgr Instance { get { return SingletonMgr.Instance.SoundMgrInstance; } }
	
	//SE再生メソッド
	public AudioSource playSE (Common.Const.SE se, float volume = 1.0f) {
		// Sources are scanned in order and the first idle one is used; with all 32 busy, the sound
		// is dropped and null is returned. The pitch is reset on each use because a caller may
		// have changed the returned source.
		for(int i=0; i < cSeChannelNum_; i++){
			//再生中でないオーディオソースがあるなら
			if(!mSeAudiosources_[i].isPlaying){
				//指定された音量を保存
				mSeVolume_[i] = volume;

				//指定したSEを鳴らして
				mSeAudiosources_[i].PlayOneShot(mSeAudioClips_[(int)se]);

				//マスタ音量を掛けた音量を設定して
				mSeAudiosources_[i].volume = volume * mSeMasterVolume_;

				//ピッチを1にする
				mSeAudiosources_[i].pitch = 1.0f;

				//AudioSourceを返す
				return mSeAudiosources_[i];
			}
		}
		Debug.LogWarning ("Available AudioSource not found.");

		//nullを返す
		return null;
	}

	//すべてのSEを止めるメソッド
	public void stopSEAll() {
		for(int i=0; i < cSeChannelNum_; i++){
			if(mSeAudiosources_[i].isPlaying){
				mSeAudiosources_[i].Stop();
			}
		}
	}

	//BGM再生メソッド
	public void playBgm(Common.Const.BGM bgm){
		//再生中のBGMを止める
		IntroloopPlayer.Instance.Stop ();
		
		//Introloopをプレイヤーに与えて
		IntroloopPlayer.Instance.Play (mIntroLoopBgm_ [(int)bgm]);

		//引数で取った値をcurrentに入れて
		currBgm = bgm;

		//マスタ音量を適用する
		applyIntroLoopVolume (mBgmMasterVolume_);

		//再生中フラグを立てる
		mIsPlayingIntroLoop = true;
	}
	
	//BGM停止を引数からフレーム単位で取ってフェードアウトしながらこの音源をボリューム0で止めてくれるメソッドです
	public void stopBgm(int frame){
		//今再生中の音源がないことが確認できたら処理を止める
		if (!isBgmPlaying ()) {
			return;
		}

		//フラグを再生中の音源がないことに設定します
		mIsPlayingIntroLoop = false;

		//フレーム数が0なら即座に止める
		if (frame == 0) {
			// Zero frames stops the music at once; otherwise the fade lasts frame /
			// targetFrameRate seconds, so 5 frames at 60 fps gives about 0.083 s.
			IntroloopPlayer.Instance.Stop ();
		}
		else {
			//1フレームあたりの秒数
			float deltaTime = 1.0f / Application.targetFrameRate;

			//指定したフレーム分の処理で音源を止める
			IntroloopPlayer.Instance.StopFade (deltaTime * frame);

			// Update counts mBgmFadeOutFrame_ up to mBgmFadeOutFrameMax_ and then zeroes the max,
			// which ends the countdown.
			mBgmFadeOutFrame_ = 0;
			mBgmFadeOutFrameMax_ = frame;
		}
	}

	//BGMが再生中かどうかを返すメソッドです
	public bool isBgmPlaying(){
		return mIsPlayingIntroLoop;
	}
}
