using UnityEngine;
using UnityEngine.UI;
using Common;
/// <summary>
/// Row of life icons. Losing a heart blinks that icon's "Dead" overlay for a while and then hides
/// the icon.
/// </summary>
public class UIHeart : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// ハートアイコン
	/// </summary>
	public GameObject mHeartIcon;

	/// <summary>
	/// ハートアイコンの配置間隔
	/// </summary>
	public float IconInterval = 46.0f;

	/// <summary>
	/// ハートアイコン
	/// </summary>
	GameObject[] mHeartIcons_;

	/// <summary>
	/// ハート総数
	/// </summary>
	int mHeartMax_;

	/// <summary>
	/// ハート残数
	/// </summary>
	int mHeartNum_;

	/// <summary>
	/// アイコン破棄用の表示時間
	/// </summary>
	int[] mDeadIconShowTimer_;
	#endregion

	#region MonoBehaviour functions
	/// <summary>
	/// Start is called before the first frame update
	/// </summary>
	void Start()
	{
		//ハートのセットアップ
		mHeartMax_ = SaveDataMgr.Instance.PlayerHeartNum;
		mHeartNum_ = mHeartMax_;

		mHeartIcons_ = new GameObject[mHeartMax_];
		// The timer array is sized for the largest possible heart count. It stays large enough
		// when updateIcons raises mHeartMax_, because updateIcons does not reallocate it.
		mDeadIconShowTimer_ = new int[Common.Const.cPlayerHeartNum[Common.Const.cPlayerHeartNumLvMax]];

		for (int l = 0; l < mHeartMax_; l++)
		{
			GameObject heart = Instantiate(mHeartIcon);
			heart.transform.SetParent(transform, false);
			heart.transform.localPosition = new Vector2(IconInterval * l, 0.0f);
			heart.transform.localScale = new Vector2(1.0f, 1.0f);
			mHeartIcons_[l] = heart;
			mDeadIconShowTimer_[l] = 0;
		}
	}

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
		for (int l = 0; l < mHeartMax_; l++)
		{
			if (mDeadIconShowTimer_[l] > 0)
			{
				mDeadIconShowTimer_[l]--;
				// The overlay flips every two frames: it is shown while the timer mod 4 is 0 or 1.
				mHeartIcons_[l].transform.Find("Dead").gameObject.SetActive(mDeadIconShowTimer_[l] % 4 < 2);
				if (mDeadIconShowTimer_[l] == 0)
				{
					// The timer counts frames, not seconds. When it reaches zero, the whole heart
					// is hidden.
					mHeartIcons_[l].SetActive(false);
				}
			}
		}
	}
	#endregion

	#region User functions
	/// <summary>
	/// 生存確認
	/// </summary>
	/// <returns>True=生存</returns>
	public bool isAlive()
	{
		return mHeartNum_ > 0 ? true : false;
	}

	/// <summary>
	/// ハートが減る
	/// </summary>
	public void damage()
	{
		if (mHeartNum_ <= 0)
		{
			return;
		}

		// The rightmost live heart is lost first.
		mHeartNum_--;
		// The blink lasts half the target frame rate in frames, for example 30 frames at 60 fps.
		// At Unity's default of -1, integer division gives 0, so the icon is neither blinked nor
		// hidden.
		mDeadIconShowTimer_[mHeartNum_] = Application.targetFrameRate / 2;
	}

	/// <summary>
	/// ハートのアイコンを再配置しなおす
	/// </summary>
	public void updateIcons()
    {
		//既存のハートアイコンを削除
		for (int l = 0; l < mHeartMax_; l++)
		{
			mHeartIcons_[l].transform.SetParent(null);
			Destroy(mHeartIcons_[l]);
		}

		//ハートのセットアップ
		mHeartMax_ = SaveDataMgr.Instance.PlayerHeartNum;
		mHeartNum_ = mHeartMax_;

		mHeartIcons_ = new GameObject[mHeartMax_];

		for (int l = 0; l < mHeartMax_; l++)
		{
			GameObject heart = Instantiate(mHeartIcon);
			heart.transform.SetParent(transform, false);
			heart.transform.localPosition = new Vector2(IconInterval * l, 0.0f);
			heart.transform.localScale = new Vector2(1.0f, 1.0f);
			mHeartIcons_[l] = heart;
		}
	}
	#endregion
}
