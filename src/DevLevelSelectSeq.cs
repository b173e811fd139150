/*
 * Builds a developer level-select screen. Start loads every asset under Resources/Levels, spawns
 * one button per level name in a seven-row grid, and fills the stat labels from SaveDataMgr. UI
 * buttons call the public dev methods, which change save data and then either refresh one label or
 * save and reload this scene so the buttons show the new states. Choosing a level waits 0.2 s in a
 * coroutine, maps the name to its index in Common.Const.cLevelName and transits to the Game scene.
 * The stamina label is rebuilt every frame so its recovery countdown stays current.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

//レベル選択画面移行時の制御
public class DevLevelSelectSeq : MonoBehaviour {
	
	/// <summary>
	/// Prefab instantiated once per level; it must carry a DevLevelButton and child Text objects
	/// named Name and State.
	/// </summary>
	public GameObject mLevelButton;		//レベルボタンを格納する変数
	
	/// <summary>
	/// Filled in Start; the all-clear and all-close buttons loop over it, so they touch only levels
	/// found under Resources/Levels.
	/// </summary>
	private string[] mLevelName;		//レベル名の配列
	
	// Use this for initialization
	void Start () {
		//ResourcesフォルダのLevelsにあるファイルを全て読み込む
		Object[] levels = Resources.LoadAll("Levels");
		mLevelName = new string[levels.Length];
		Debug.Log ("LevelNum = " + levels.Length);	//ログ出力


        for (int i = 0; i < levels.Length; i++)
        {
            // The extension is stripped, so the name passed to save data and to loadLevel has
            // none.
            mLevelName[i] = Path.GetFileNameWithoutExtension(levels[i].name);
            Debug.Log(levels[i].name);
        }

		//レベル選択ボタンの親オブジェクトになるパネルを探索して取得
		Transform parent = GameObject.Find("LevelButtonPanel").transform.Find("Content");
		
		//存在していたら
		if (parent != null) {
			int idx = 0;
			foreach( string levelName in mLevelName ) {
				//ステージ数が49を越えたのでスクロールビューで出力する範囲を括った
				//縦に7個並べ、それ以上ステージ数が増えたら横に伸びていくように設定
				int xIdx = idx / 7;
				// Buttons fill a column of seven from top to bottom, then start a new column; idx
				// 9 gives column 1, row 2, placed at (-500 + 150, -60 - 140) = (-350, -200).
				int yIdx = idx % 7;
				
				//x軸yのインデックスを格納して
				float posX = -500.0f + 150 * xIdx;
				float posY = -60.0f - 70 * yIdx;

				//レベルボタンを生成して
				GameObject levelButton = Instantiate (mLevelButton);
				//親オブジェクトをセットして
				levelButton.transform.SetParent (parent,false);

				//現在のゲームオブジェクトの大きさを1倍で
				levelButton.transform.localScale = new Vector2 (1, 1);
				//ゲームオブジェクトのポジションを引数で渡したx軸y軸にセットして
				levelButton.transform.localPosition = new Vector2 (posX, posY);
				//生成されたボタンにレベルの名前をセットする
				levelButton.GetComponent<DevLevelButton> ().setName (levelName);
				
				//増加処理
				++idx;
			}
		}
		
		//各数値の表示を更新
		devUpdatePlayerBulletNumLv_ ();
		devUpdatePlayerHeartNumLv_ ();
		devUpdatePlayerBulletChargeSpeedLv_ ();
		devUpdateCoinNum_ ();
		// When stamina is full the label shows only the count; otherwise it adds the time to the
		// next recovery, so 125 seconds left gives 2 minutes and 5 seconds, shown as "[2:05]"
		// after the count.
		devUpdateStaminaNum_ ();
	}

	//スタミナ表示を毎フレーム更新
	void Update() {
		//ゲームオブジェクトを表示する場所にセーブデータに記載されていたスタミナを返す処理を常に送ってる
		devUpdateStaminaNum_ ();
	}

	//指定した秒数だけ待ってから、引数を渡して処理を実行するコルーチン
	IEnumerator delayMethod_<T>(float waitTime, System.Action<T> action, T param) {
		yield return new WaitForSeconds(waitTime);	//指定した時間待つ
		action(param);	//指定した処理を実行する
	}
	
	//プレイヤーの弾の個数の数値を更新
	private void devUpdatePlayerBulletNumLv_() {
		//ゲームオブジェクトを探して
		GameObject playerBulletNumLv = GameObject.Find ("BulletNum");
		if (playerBulletNumLv) {
			//ゲームオブジェクトを表示する場所にセーブデータに記載されていたレベルを代入して
			playerBulletNumLv.GetComponent<Text> ().text = SaveDataMgr.Instance.PlayerBulletNum.ToString ();
		}
	}
	
	//プレイヤーの体力の数値を更新
	private void devUpdatePlayerHeartNumLv_() {
		//ゲームオブジェクトを探して
		GameObject playerHeartNumLv = GameObject.Find ("HeartNum");
		if (playerHeartNumLv) {
			//ゲームオブジェクトを表示する場所にセーブデータに記載されていたレベルを代入して
			playerHeartNumLv.GetComponent<Text> ().text = SaveDataMgr.Instance.PlayerHeartNum.ToString ();
		}
	}
	
	//プレイヤーの弾の発射速度を更新をゲームオブジェクトに表示するメソッド
	private void devUpdatePlayerBulletChargeSpeedLv_() {
		//ゲームオブジェクトを探索して
		GameObject playerBulletChargeSpeedLv = GameObject.Find ("ChargeSpeed");
		//ゲームオブジェクトが存在していたら
		if (playerBulletChargeSpeedLv) {
			//ゲームオブジェクトを表示する場所にセーブデータに記載されていたレベルを代入して
			playerBulletChargeSpeedLv.GetComponent<Text> ().text = SaveDataMgr.Instance.PlayerBulletChargeSpeed.ToString ();
		}
	}
	
	//コインの個数を更新をゲームオブジェクトに表示するメソッド
	private void devUpdateCoinNum_() {
		//ゲームオブジェクトを探索して
		GameObject coinNum = GameObject.Find ("CoinNum");
		//ゲームオブジェクトが存在していたら
		if (coinNum) {
			//ゲームオブジェクトを表示する場所にセーブデータに記載されていたコイン数を代入して
			coinNum.GetComponent<Text> ().text = SaveDataMgr.Instance.CoinNum.ToString ();
		}
	}
	
	//スタミナの値を更新をゲームオブジェクトに表示するメソッド
	private void devUpdateStaminaNum_() {
		//ゲームオブジェクトを探索して
		GameObject staminaNum = GameObject.Find ("StaminaNum");
		//ゲームオブジェクトの処理がnullではなかったら(存在していたら)
		if (staminaNum) {
			//staminaNumにデータから取ってきたスタミナの個数を格納して
			int staminaN = SaveDataMgr.Instance.getStaminaNum ();
			//ゲームオブジェクトに格納して
			if(SaveDataMgr.Instance.isStaminaFull()){
				//スタミナがフルの時はデータの数値だけを表示する
				staminaNum.GetComponent<Text> ().text = staminaN.ToString ();
			}
			else{
				//secondsにデータから取ってきた次のスタミナ回復までの時間を格納して
				int seconds = SaveDataMgr.Instance.getSecondsForNextRecovery ();
				//minutesはseconds÷60で分を求める(整数の除算)
				int minutes = seconds / 60;
				//secondsをminutes×60で秒に直してseconds - 直した秒で残る秒を求める
				int remainSeconds = seconds - minutes * 60;
				//スタミナが最大値じゃない時は、右側に回復までの残り時間を表示する
				staminaNum.GetComponent<Text> ().text = staminaN.ToString () 
					+ " [" 
						+ minutes //👈分を表示して 
						+ ":" + remainSeconds.ToString("00") //:と一の位までの秒数表示に変えてる
						+ "]";
			}
		}
	}
	
	//ステージを選択した時一緒に渡されてきたスクリプトを使用して、シーン遷移を行うメソッド
	public void loadLevel(string levelName) {
		//ダメージSEが再生されないとか、シーン遷移時の移動先スクリプトの参照が足らないことによるエラーを軽減するために
		//コルーチンを引数の秒数だけ止めるようにして、対象の処理を実行する。
		StartCoroutine(delayMethod_(0.2f, (string levelName_) => {
			
			//ステージ総数分回し
			for( int i = 0 ; i < Common.Const.cLevelName.Length ; i++ ) {
				//マップに渡されてきた引数のステージの名称と一致していたら
				if (Common.Const.cLevelName[i] == levelName_) {
					//選択したステージの情報を格納し、ゲームシーンへ移行する
					Common.Static.SelectedLevelNo = i;
					// The name is found by linear search, and its index becomes
					// Common.Static.SelectedLevelNo before the transit is requested. A name
					// missing from cLevelName changes nothing, and SceneMgr drops the transit if a
					// fade is already under way.
					SceneMgr.Instance.transitScene("Game",false,true);	//シーン遷移
					break;	//breakで終わる
				}
			}
		}, levelName));
	}
	
	//リセットのDevメソッドです
	public void devReset() {
		// Resets and saves the data, then reloads this scene so every button and label is rebuilt
		// from the reset values.
		SaveDataMgr.Instance.reset();
		SaveDataMgr.Instance.save();
		
		SceneMgr.Instance.transitScene( "DevLevelSelect" ,false ,true);
	}
	
	//データをセーブするDevメソッドです
	public void devSave() {
		SaveDataMgr.Instance.save();
	}
	
	//全クリアボタンを実行するメソッドです
	public void devAllClearButton() {
		foreach( string name in mLevelName ) {
			// Cleared3 is written for each level name, then the shop is opened and everything is
			// saved before the scene reloads to show the new states.
			SaveDataMgr.Instance.setLevelState( name , Common.Const.LevelState.Cleared3 );
		}
		SaveDataMgr.Instance.openShop();
		SaveDataMgr.Instance.save();
		
		SceneMgr.Instance.transitScene( "DevLevelSelect" ,false ,true);
	}
	
	//全てを閉じるボタンを実行するメソッドです
	public void devAllCloseButton() {
		// Same flow as the all-clear button, but marks every level Closed and leaves the shop
		// alone.
		foreach( string name in mLevelName ) {
			SaveDataMgr.Instance.setLevelState( name , Common.Const.LevelState.Closed );
		}
		SaveDataMgr.Instance.save();
		
		SceneMgr.Instance.transitScene( "DevLevelSelect" ,false ,true);
	}
	
	//プレイヤーの弾の個数を引数の値で増加させて更新を渡すメソッドです
	public void devAddPlayerBulletNumLv(int add){
		// Only the matching label is refreshed; these single-value edits need no scene reload.
		SaveDataMgr.Instance.addPlayerBulletNumLv(add);
		//結果をゲームオブジェクトに格納
		devUpdatePlayerBulletNumLv_ ();
	}
	
	//プレイヤーの体力を引数の値で増減させて更新を渡すメソッドです
	public void devAddPlayerHeartNumLv(int add){
		SaveDataMgr.Instance.addPlayerHeartNumLv(add);
		//結果をゲームオブジェクトに格納
		devUpdatePlayerHeartNumLv_ ();
	}
	
	//プレイヤーのチャージスピードをいじくるメソッドです
	public void devAddPlayerBulletChargeSpeedLv(int add){
		SaveDataMgr.Instance.addPlayerBulletChargeLv(add);
		//結果をゲームオブジェクトに格納
		devUpdatePlayerBulletChargeSpeedLv_ ();
	}
	
	//プレイヤーの所持金額をいじくるメソッドです
	public void devAddCoinNum(int add){
		SaveDataMgr.Instance.addCoinNum(add);
		//結果をゲームオブジェクトに格納
		devUpdateCoinNum_ ();
	}
	
	//スタミナの値を増加させるメソッドです
	public void devIncStamina(){
		// Update would refresh the stamina label on the next frame anyway; calling it here updates
		// it at once.
		SaveDataMgr.Instance.incStamina();
		devUpdateStaminaNum_ ();
	}
	
	//スタミナの値を減算させるメソッドです
	public void devDecStamina(){
		SaveDataMgr.Instance.decStamina();
		devUpdateStaminaNum_ ();
	}
	
	//報酬の管理の評価を設定して各ボタンを実行できるようにするメソッドです
	public void devRewardReset(){
		// Only the availability flags are forced; this method does not call save.
		SaveDataMgr.Instance.forceSetStaminaRewardAvailable ();
		SaveDataMgr.Instance.forceSetPowerUpRewardAvailable ();
		SaveDataMgr.Instance.forceSetLoginBonusAvailable ();
	}
	
	//日本語に言語を変更
	public void devChangeLangJp(){
		ELDETEC.Config.ChangeLanguage (SystemLanguage.Japanese);
	}
	
	//英語に言語を変更
	public void devChangeLangEn(){
		ELDETEC.Config.ChangeLanguage (SystemLanguage.English);
	}
	
	//タイトル画面へ戻るボタンを監視するメソッドです
	public void onClickBackButton() {
		SceneMgr.Instance.transitScene("Title",false,true);
	}
}
