/*
 * Shared lifecycle for enemies. Start registers the enemy with EnemyMgr and calls the subclass
 * start hook. Update skips subclass behaviour while the game has failed or a wait is running.
 * destroyEnem_ unregisters the enemy once and pays out coins. Trigger hits are filtered here
 * first, so subclasses see only bullets not already spent, plus tags other than StageOutL.
 */
using UnityEngine;

//敵の基底クラス
public abstract class EnemBase : MonoBehaviour {
	public int mCoinNum;		//敵が生成するコインの個数を格納する場所を確保
	public GameObject mCoin;	//敵が生成するコインをゲームオブジェクトで格納するスペースを確保
	
	private GameMgr mGameMgrScript_;	//GameMgrスクリプトを格納するスペースを確保
	
	protected Rigidbody2D mRigidbody2D_;	//Rigidbody2Dを格納するスペースを確保
	
	/// <summary>
	/// Seconds left before updateEnem_ runs again; while this is positive the body is held still,
	/// so setWait(0.5f) at 60 fps holds it for about 30 frames.
	/// </summary>
	private float mWait_;	//次に処理が走るまでの待ち時間を"秒"で格納する

	public bool mIsUseDefaultHitSE;	//ダメージを受けた時のSEを使うかどうか

	//破棄済みフラグ
	private bool mIsDestroyed_;
	//継承先がoverrideして使用する抽象メソッド
	protected abstract void startEnem_();
	//継承先がoverrideして使用する抽象メソッド
	protected abstract void updateEnem_();
	//継承先がoverrideして使用する抽象メソッド
	protected abstract void onTriggerEnter2DEnem_(Collider2D col);
	
	//画面の外に出た時に全滅失敗扱いにするかどうか
	//falseにすると、失敗扱いにならない
	public bool mIsPerfectFailedIfStageOut = true;
	
	//敵にアクセスされる時に起こる処理
	void Start () {
		//ゲームオブジェクトのアクセス先を参照して
		GameObject gameMgr = GameObject.Find ("GameMgr");
		//中身がnull([ぬる]が何も格納されてない入れ物のことを指す言葉)じゃなかったら
		if (gameMgr != null) {
			//格納して
			mGameMgrScript_ = gameMgr.GetComponent<GameMgr> ();
		}
		
		//アタッチしてあるゲームオブジェクトからRigidbody2Dコンポーネントを取得
		mRigidbody2D_ = GetComponent<Rigidbody2D> ();
		
		//敵の数を加算する
		initEnem_ ();
		
		//継承先で敵の行動処理を書くメソッドですoverride処理
		startEnem_ ();
	}
	
	//毎フレーム行う処理
	void Update () {
		//GameModeの状態がゲームオーバーの時
		if (mGameMgrScript_.getGameState () == GameMgr.GameState.Failed) {
			//戻す処理
			return;
		}
		
		//updateWait_(boolを格納したメソッド)がfalseの時敵が動く
		if (updateWait_ ()) {
			return;
		}
		
		//継承先の処理(敵の挙動)
		updateEnem_ ();
	}
	
	//ウェイトの管理を行うメソッド
	private bool updateWait_() {
		//待ち時間が残っている時
		if( mWait_ > 0.0f ) {
			//マイナス
			mWait_ -= Time.deltaTime;
			//0以下になったら
			if( mWait_ <= 0.0f ) {
				//0に揃える
				mWait_ = 0.0f;
			}
			//速度を0にしてる
			mRigidbody2D_.velocity = Vector2.zero;
			//ウェイトの管理が動いてるのでtrueを返す
			return true;
		}
		//ウェイトの管理の処理が動いていないのでfalseを返す
		return false;
	}
	
	//敵の数を加算するメソッド
	protected void initEnem_() {
		//EnemyMgrを検索して
		GameObject enemyMgr = GameObject.Find ("EnemyMgr");
		//なくはないかチェック
		if (enemyMgr != null) {
			//EnemyMgrがあるので、敵の数を加算
			enemyMgr.GetComponent<EnemyMgr> ().incEnemyNum ();
		}
	}
	
	//敵を破棄する時の処理を行うメソッド
	protected void destroyEnem_(bool isOutOfScreen = false) {
		
		//武器との当たり判定を分離するためにレイヤーをEnemyNoDamageへ変更する
		gameObject.layer = LayerMask.NameToLayer ("EnemyNoDamage");
		
		//敵を倒した時に判定が実行されている時
		//重複を防止
		if (mIsDestroyed_) {
			//判定処理を抜ける
			return;
		}
		//重複防止のための判定をtrueにセットしてすでに実行されていることを示す
		mIsDestroyed_ = true;
		//減らす処理
		GameObject enemyMgr = GameObject.Find ("EnemyMgr");
		// Only the first call gets this far, so the enemy count drops once even when a collision
		// and a trigger both destroy the enemy; the layer change above still runs on every call.
		if (enemyMgr != null) {
			//敵の数を減算
			enemyMgr.GetComponent<EnemyMgr> ().decEnemyNum ();
		}
		
		//画面外に敵が出ていない時＋プロトタイプにコインが存在している場合=敵の位置からコインを生成します
		if (!isOutOfScreen && mCoin != null) {
			// Coins come only from kills, not stage exits. Each coin waits 0.25 s longer than the
			// one before, so three coins wait 0, 0.25 and 0.5 s.
			for( int i = 0 ; i < mCoinNum ; ++i ) {
				//敵の位置にコインを生成する
				GameObject coin = Instantiate (mCoin, transform.position, Quaternion.identity);
				//コインごとに待ち時間をずらす
				coin.GetComponent<Coin> ().setWait (0.25f * i);
			}
			//獲得コイン数を加算
			mGameMgrScript_.addCoin (mCoinNum);
		}
	}
	
	//当たり判定を処理するメソッド
	void OnTriggerEnter2D (Collider2D col)
	{
		//破棄済みなら処理しない
		if (mIsDestroyed_) {
			return;
		}

		//引数で渡されたやつがBulletでColliderの範囲に接触or近づいたか
		if( col.tag == "Bullet" ) {
			Bullet bullet = col.gameObject.GetComponent<Bullet>();
			//着地済みか既にヒット済みなら無視
			if( bullet.isGrounded() || bullet.isAlreadyHit() ) {
				// A bullet marked by an earlier hit, or already grounded, is not counted again.
				return;
			}
			//ヒット済みにして
			bullet.setAlreadyHit();

			if(mIsUseDefaultHitSE){
				SoundMgr.Instance.playSE( Common.Const.SE.EnemDefaultHit );
			}
		} 
		//引数を与えてきたやつが「StageOutL」なら
		else if( col.tag == "StageOutL" ) {
			//破棄
			destroyEnem_ (true);
			//自身のゲームオブジェクトを消して
			Destroy( gameObject );
			//失敗状態のフラグがtrueなら
			if( mIsPerfectFailedIfStageOut ) {
				//success状態のフラグをfalseにする
				mGameMgrScript_.setKillAllFailed();
			}
			// Returning here keeps StageOutL away from the subclass hook; a StageOutL hit also
			// reports kill-all failure to GameMgr unless mIsPerfectFailedIfStageOut is false.
			return;
		}
		//継承先の敵の動き
		onTriggerEnter2DEnem_( col );
	}
	
	//ウェイト用の秒数を格納するメソッド
	public void setWait(float wait) {
		mWait_ = wait;
	}
}
