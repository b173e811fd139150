/*
 * Shows the player's bullet stock as a row of icons and refills it over time through a charge bar.
 * Start reads the bullet count and the charge speed from save data, applies any reward bonus to
 * the speed, and finds the GameMgr it polls for game state. Update only charges while the game is
 * in its Game state and bullets are missing, adding one bullet each time the counter passes
 * mChargeMax. shot and charge move the remaining count down or up and swap the sprite of the icon
 * at that boundary, so the first mBulletLeftNum_ icons always show the usable sprite. updateIcons
 * rebuilds the row from the current save data.
 */
using UnityEngine;
using UnityEngine.UI;
using Common;

/// <summary>
/// UI>バレット
/// </summary>
public class UIBullet : MonoBehaviour
{
	/// <summary>
	/// バレットアイコン
	/// </summary>
	public GameObject mBulletIcon;

	/// <summary>
	/// バレットアイコンの配置間隔
	/// </summary>
	public float IconInterval = 44.0f;

	/// <summary>
	/// バレットアイコン
	/// </summary>
	GameObject[] mBulletIcons_;

	/// <summary>
	/// バレットスプライト>使用可能
	/// </summary>
	public Sprite mUsableWeaponSprite;

	/// <summary>
	/// バレットスプライト>チャージ中
	/// </summary>
	public Sprite mNoUsableWeaponSprite;

	/// <summary>
	/// バレット総数
	/// </summary>
	int mBulletMax_;

	/// <summary>
	/// バレット残数
	/// </summary>
	int mBulletLeftNum_;

	/// <summary>
	/// チャージバー
	/// </summary>
	GameObject mChargeBar_;

	/// <summary>
	/// チャージカウンタ
	/// </summary>
	float mChargeCnt_;

	/// <summary>
	/// チャージの早さ
	/// </summary>
	int mChargeSpeed;

	/// <summary>
	/// チャージ値MAX
	/// </summary>
	public int mChargeMax = 100;

	/// <summary>
	/// ゲームマネージャースクリプト格納用
	/// </summary>
	GameMgr mGameMgrScript_;

	/// <summary>
	/// Start is called before the first frame update
	/// </summary>
	void Start()
	{
		//バレットのセットアップ
		mBulletMax_ = SaveDataMgr.Instance.PlayerBulletNum;
		mBulletLeftNum_ = mBulletMax_;

		// One icon per bullet, laid out left to right from local x = 0; with the default interval,
		// the third icon sits at x = 88.
		mBulletIcons_ = new GameObject[mBulletMax_];
		for (int b = 0; b < mBulletMax_; b++)
		{
			GameObject icon = Instantiate(mBulletIcon);
			icon.transform.SetParent(transform, false);
			icon.transform.localPosition = new Vector2(IconInterval * b, 0.0f);
			icon.transform.localScale = new Vector2(1.0f, 1.0f);
			mBulletIcons_[b] = icon;
			mBulletIcons_[b].GetComponent<Image>().sprite = mUsableWeaponSprite;
		}

		// Needs a child named "ChargeBar"; an x scale of 0 shows an empty bar.
		mChargeBar_ = transform.Find("ChargeBar").gameObject;
		mChargeBar_.transform.localScale = new Vector3(0.0f, 1.0f);
		mChargeCnt_ = 0;

		//セーブデータからチャージスピードを取得（スペシャル報酬追加時５０％増し）
		mChargeSpeed = SaveDataMgr.Instance.PlayerBulletChargeSpeed;

		// The bonus is truncated by the int cast, so a base speed of 7 becomes 10 under the 50%
		// reward (10.5) and 8 under the 20% reward (8.4).
		if (Common.Static.GivenReward == Common.Const.Reward.BulletChargeSpeed20)
		{
			mChargeSpeed = (int)(mChargeSpeed * 1.2f);
		}
		else if (Common.Static.GivenReward == Common.Const.Reward.BulletChargeSpeed50)
		{
			mChargeSpeed = (int)(mChargeSpeed * 1.5f);
		}

		//ゲームマネージャースクリプト格納
		GameObject gameMgr = GameObject.Find("GameMgr");
		// Without a GameMgr, the field stays null and Update returns every frame, so no charging
		// happens.
		if (gameMgr != null)
		{
			mGameMgrScript_ = gameMgr.GetComponent<GameMgr>();
		}
	}

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
    { 
		//ゲームマネージャー呼出確認
		if (mGameMgrScript_ == null)
		{
			return;
		}

		//残機情報を参照
		if (mGameMgrScript_.getGameState() != GameMgr.GameState.Game)
		{
			return;
		}

		////バレットのチャージ
		if (mBulletLeftNum_ < mBulletMax_)
		{
			// The speed is in counter units per second; with a speed of 50 and the default max of
			// 100, each bullet takes two seconds.
			mChargeCnt_ += mChargeSpeed * Time.deltaTime;
			if (mChargeCnt_ >= mChargeMax)
			{
				charge();

				// Once full, the counter is reset so no leftover charge carries over.
				if (mBulletLeftNum_ == mBulletMax_)
				{
					mChargeCnt_ = 0;
				}
				else
				{
					// Otherwise the surplus carries over; at 110 with a max of 100, the next
					// bullet starts from 10.
					mChargeCnt_ -= mChargeMax;
				}
			}
			// The bar shows the fraction toward the next bullet and is reset to empty in the frame
			// the stock fills, because the counter was just set to 0.
			mChargeBar_.transform.localScale = new Vector3(mChargeCnt_ / mChargeMax, 1.0f);
		}
	}

	/// <summary>
	/// 発射確認
	/// </summary>
	/// <returns>True=発射可能</returns>
	public bool isEnableShot()
    {
		return mBulletLeftNum_ > 0 ? true : false;
	}

	/// <summary>
	/// 発射実行
	/// </summary>
	public void shot()
    {
		// No change with an empty stock; the count never drops below 0.
		if (mBulletLeftNum_ <= 0)
		{
			return;
		}

		mBulletLeftNum_--;
		// The count is decremented first, so the icon at the new count, the rightmost usable one,
		// turns to the charging sprite.
		mBulletIcons_[mBulletLeftNum_].GetComponent<Image>().sprite = mNoUsableWeaponSprite;
	}

	/// <summary>
	/// チャージする
	/// </summary>
	public void charge()
    {
		if (mBulletLeftNum_ >= mBulletMax_)
		{
			return;
		}

		// The icon is lit at the old count before incrementing, which mirrors shot; the guard
		// above keeps the index inside the array.
		mBulletIcons_[mBulletLeftNum_].GetComponent<Image>().sprite = mUsableWeaponSprite;
		mBulletLeftNum_++;
	}

	/// <summary>
	/// バレットのアイコンを再配置しなおす
	/// </summary>
	public void updateIcons()
    {
		//既存のバレットアイコンを削除
		for (int b = 0; b < mBulletMax_; b++)
		{
			// Detaching first removes the icon from this object's hierarchy right away, since
			// Destroy only takes effect later in the frame.
			mBulletIcons_[b].transform.SetParent(null);
			Destroy(mBulletIcons_[b]);
		}

		//バレットのセットアップ
		mBulletMax_ = SaveDataMgr.Instance.PlayerBulletNum;
		// The stock is refilled to the new maximum, while the charge counter and bar keep their
		// current values.
		mBulletLeftNum_ = mBulletMax_;

		mBulletIcons_ = new GameObject[mBulletMax_];
		for (int b = 0; b < mBulletMax_; b++)
		{
			GameObject icon = Instantiate(mBulletIcon);
			icon.transform.SetParent(transform, false);
			icon.transform.localPosition = new Vector2(IconInterval * b, 0.0f);
			icon.transform.localScale = new Vector2(1.0f, 1.0f);
			mBulletIcons_[b] = icon;
			mBulletIcons_[b].GetComponent<Image>().sprite = mUsableWeaponSprite;
		}
	}
}
