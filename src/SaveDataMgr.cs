/*
 * Holds the player's progress in memory: per-level states, upgrade levels, coins, purchase and
 * setting flags, volumes and four timestamps, mirrored to PlayerPrefs. init must run first,
 * because it creates the level dictionary and calls load_. save writes everything back and
 * flushes; reset restores defaults and wipes all PlayerPrefs. Stamina is never stored as a count.
 * It is derived from the moment it will be full again, each missing point pushing that moment one
 * recovery interval later. Reward and login-bonus timers count as available once their time is no
 * longer in the future.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using Common;


public class SaveDataMgr : MonoBehaviour {
	/// <summary>
	/// Keys are level asset names with up to two extensions stripped. tryUpdateLevelState compares
	/// values with &gt;, so higher enum values must mean more progress.
	/// </summary>
	Dictionary<string, Const.LevelState> mLevelStateDic_;
	/// <summary>
	/// Only the heart level starts at 1; bullet level and coins start at 0, matching load_ and
	/// reset.
	/// </summary>
	int mPlayerBulletNumLv_, mCoinNum_, mPlayerHeartNumLv_ = 1;
	/// <summary>
	/// This level is never loaded, saved or reset here: it starts at half the max, rounded down,
	/// and only addPlayerBulletChargeLv (the developer level select) changes it.
	/// </summary>
	int mPlayerBulletChargeLv_ = Const.cPlayerBulletChargeLvMax / 2;
	bool mIs1stPlay_ = true, mIsShopOpen_, mIsHeartMaxPurchased_, mIsBulletMaxPurchased_, mIsStaminaInf_, mIsAdsDisable_;
	int mOpenedWorldIndex_, mLoginBonusCount_;
	float mBgmMasterVolume_ = 1.0f, mSeMasterVolume_ = 1.0f;

	/// <summary>
	/// A default DateTime is the earliest representable time, so every timer starts in the past:
	/// stamina full, rewards and login bonus available.
	/// </summary>
	DateTime mNextStaminaFullTime_ = new DateTime();
	DateTime mNextStaminaRewardTime_ = new DateTime();
	DateTime mNextPowerUpRewardTime_ = new DateTime();
	DateTime mNextLoginBonusTime_ = new DateTime();

	void load_() {
		// Only levels present in Resources/Levels are loaded; a level with no saved key starts
		// Closed.
		var levelList = Resources.LoadAll("Levels");
		foreach (var level in levelList) {
			// Strips two extensions, e.g. "a.b.c" becomes "a".
			var name = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(level.name));
			var state = (Const.LevelState)PlayerPrefs.GetInt(name, (int)Const.LevelState.Closed);
			setLevelState(name, state);
		}
		mPlayerBulletNumLv_ = PlayerPrefs.GetInt("PlayerBulletNumLv", 0);
		mPlayerHeartNumLv_ = PlayerPrefs.GetInt("PlayerHeartNumLv", 1);
		mCoinNum_ = PlayerPrefs.GetInt("CoinNum", 0);
		mIs1stPlay_ = PlayerPrefs.GetInt("Is1stPlay", 1) > 0;

		mIsShopOpen_ = PlayerPrefs.GetInt("IsShopOpen", 0) > 0;
		mIsHeartMaxPurchased_ = PlayerPrefs.GetInt("IsHeartMaxPurchased", 0) > 0;
		mIsBulletMaxPurchased_ = PlayerPrefs.GetInt("IsBulletMaxPurchased", 0) > 0;
		mIsStaminaInf_ = PlayerPrefs.GetInt("IsStaminaInf", 0) > 0;
		mIsAdsDisable_ = PlayerPrefs.GetInt("IsAdsDisable", 0) > 0;
		mOpenedWorldIndex_ = PlayerPrefs.GetInt("OpenedWorldIndex", 0);
		mLoginBonusCount_ = PlayerPrefs.GetInt("LoginBonusCount", 0);

		mBgmMasterVolume_ = PlayerPrefs.GetFloat("BgmMasterVolume", 1.0f);
		mSeMasterVolume_ = PlayerPrefs.GetFloat("SeMasterVolume", 1.0f);

		// Timestamps are stored as strings of DateTime.ToBinary, since PlayerPrefs has no 64-bit
		// integer type.
		if (PlayerPrefs.HasKey("NextStaminaFullTime")) {
			mNextStaminaFullTime_ = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NextStaminaFullTime")));
		} else {
			mNextStaminaFullTime_ = new DateTime();
		}
		if (PlayerPrefs.HasKey("NextStaminaRewardTime")) {
			mNextStaminaRewardTime_ = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NextStaminaRewardTime")));
		} else {
			mNextStaminaRewardTime_ = new DateTime();
		}
		if (PlayerPrefs.HasKey("NextPowerUpRewardTime")) {
			mNextPowerUpRewardTime_ = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NextPowerUpRewardTime")));
		} else {
			mNextPowerUpRewardTime_ = new DateTime();
		}
		if (PlayerPrefs.HasKey("NextLoginBonusTime")) {
			mNextLoginBonusTime_ = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NextLoginBonusTime")));
		} else {
			mNextLoginBonusTime_ = new DateTime();
		}
	}

	/// <summary>
	/// Positive when time is in the future; the cast truncates toward zero, so 0.9 s ahead gives 0
	/// and counts as reached.
	/// </summary>
	int getDiffSecFromNow_(DateTime time) {
		var diffSpan = time - DateTime.Now;
		return (int)diffSpan.TotalSeconds;
	}

	/// <summary>
	/// Must be called before any level method, since mLevelStateDic_ is null until here.
	/// </summary>
	public void init() {
		mLevelStateDic_ = new Dictionary<string, Const.LevelState>(Const.cLevelMax);
		load_();
	}

	public int PlayerBulletNumLv { get { return mPlayerBulletNumLv_; } }
	public int PlayerHeartNumLv { get { return mPlayerHeartNumLv_; } }

	/// <summary>
	/// The upgrade levels index the Const tables directly; the add methods keep them within 0 to
	/// their max.
	/// </summary>
	public int PlayerBulletNum { get { return Const.cPlayerBulletNum[mPlayerBulletNumLv_]; } }
	public int PlayerHeartNum { get { return Const.cPlayerHeartNum[mPlayerHeartNumLv_]; } }
	public int PlayerBulletChargeSpeed { get { return Const.cPlayerBulletChargeSpeed[mPlayerBulletChargeLv_]; } }
	public int CoinNum { get { return mCoinNum_; } }
	public bool Is1stPlay { get { return mIs1stPlay_; } }

	public bool IsShopOpen { get { return mIsShopOpen_; } }
	public bool IsHeartMaxPurchased { get { return mIsHeartMaxPurchased_; } }
	public bool IsBulletMaxPurchased { get { return mIsBulletMaxPurchased_; } }
	public bool IsStaminaInf { get { return mIsStaminaInf_; } }
	public bool IsAdsDisable { get { return mIsAdsDisable_; } }
	public int OpenedWorldIndex { get { return mOpenedWorldIndex_; } }
	public int LoginBonusCount {
		get { return mLoginBonusCount_; }
		set { mLoginBonusCount_ = value; }
	}

	public float BgmMasterVolume {
		get { return mBgmMasterVolume_; }
		set { mBgmMasterVolume_ = value; }
	}
	public float SeMasterVolume {
		get { return mSeMasterVolume_; }
		set { mSeMasterVolume_ = value; }
	}

	/// <summary>
	/// Resolves through SingletonMgr rather than a static field of its own.
	/// </summary>
	public static SaveDataMgr Instance {
		get { return SingletonMgr.Instance.SaveDataMgrInstance; }
	}
	/// <summary>
	/// Level states are saved under the level name itself as the key, so a level named like another
	/// key here, e.g. "CoinNum", would overwrite it.
	/// </summary>
	public void save() {
		foreach (KeyValuePair<string, Const.LevelState> keyValue in mLevelStateDic_) {
			PlayerPrefs.SetInt(keyValue.Key, (int)keyValue.Value);
		}
		PlayerPrefs.SetInt("PlayerBulletNumLv", mPlayerBulletNumLv_);
		PlayerPrefs.SetInt("PlayerHeartNumLv", mPlayerHeartNumLv_);
		PlayerPrefs.SetInt("CoinNum", mCoinNum_);
		PlayerPrefs.SetInt("Is1stPlay", mIs1stPlay_ ? 1 : 0);

		PlayerPrefs.SetInt("IsShopOpen", mIsShopOpen_ ? 1 : 0);
		PlayerPrefs.SetInt("IsHeartMaxPurchased", mIsHeartMaxPurchased_ ? 1 : 0);
		PlayerPrefs.SetInt("IsBulletMaxPurchased", mIsBulletMaxPurchased_ ? 1 : 0);
		PlayerPrefs.SetInt("IsStaminaInf", mIsStaminaInf_ ? 1 : 0);
		PlayerPrefs.SetInt("IsAdsDisable", mIsAdsDisable_ ? 1 : 0);
		PlayerPrefs.SetInt("OpenedWorldIndex", mOpenedWorldIndex_);
		PlayerPrefs.SetInt("LoginBonusCount", mLoginBonusCount_);

		PlayerPrefs.SetFloat("BgmMasterVolume", mBgmMasterVolume_);
		PlayerPrefs.SetFloat("SeMasterVolume", mSeMasterVolume_);

		PlayerPrefs.SetString("NextStaminaFullTime", mNextStaminaFullTime_.ToBinary().ToString());
		PlayerPrefs.SetString("NextStaminaRewardTime", mNextStaminaRewardTime_.ToBinary().ToString());
		PlayerPrefs.SetString("NextPowerUpRewardTime", mNextPowerUpRewardTime_.ToBinary().ToString());
		PlayerPrefs.SetString("NextLoginBonusTime", mNextLoginBonusTime_.ToBinary().ToString());

		// Flushes PlayerPrefs to storage.
		PlayerPrefs.Save();
	}
	/// <summary>
	/// Resets memory to the same defaults load_ uses, then deletes every PlayerPrefs key, including
	/// any not written by this class.
	/// </summary>
	public void reset() {
		mLevelStateDic_.Clear();
		var levelList = Resources.LoadAll("Levels");
		foreach (var level in levelList) {
			var name = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(level.name));
			setLevelState(name, Const.LevelState.Closed);
		}
		mPlayerBulletNumLv_ = 0;
		mPlayerHeartNumLv_ = 1;
		mCoinNum_ = 0;
		mIs1stPlay_ = true;

		mIsShopOpen_ = false;
		mIsHeartMaxPurchased_ = false;
		mIsBulletMaxPurchased_ = false;
		mIsStaminaInf_ = false;
		mIsAdsDisable_ = false;
		mOpenedWorldIndex_ = 0;
		mLoginBonusCount_ = 0;

		mBgmMasterVolume_ = 1.0f;
		mSeMasterVolume_ = 1.0f;

		mNextStaminaFullTime_ = new DateTime();
		mNextStaminaRewardTime_ = new DateTime();
		mNextPowerUpRewardTime_ = new DateTime();
		mNextLoginBonusTime_ = new DateTime();

		PlayerPrefs.DeleteAll();
	}
	public bool isExistLevel(string name) {
		return mLevelStateDic_.ContainsKey(name);
	}
	public void setLevelState(string name, Const.LevelState state) {
		mLevelStateDic_[name] = state;
	}
	/// <summary>
	/// Only raises a level's state, never lowers it; an unknown level counts as Closed.
	/// </summary>
	public void tryUpdateLevelState(string name, Const.LevelState state) {
		var oldState = getLevelState(name);
		if (state > oldState) {
			setLevelState(name, state);
		}
	}
	public Const.LevelState getLevelState(string name) {
		if (!isExistLevel(name)) {
			return Const.LevelState.Closed;
		}
		return mLevelStateDic_[name];
	}
	/// <summary>
	/// Clamps the sum to 0..cPlayerBulletNumLvMax, so an add larger than the headroom just reaches
	/// the limit.
	/// </summary>
	public void addPlayerBulletNumLv(int add) {
		mPlayerBulletNumLv_ = Mathf.Clamp(mPlayerBulletNumLv_ + add, 0, Const.cPlayerBulletNumLvMax);
	}
	public void addPlayerHeartNumLv(int add) {
		mPlayerHeartNumLv_ = Mathf.Clamp(mPlayerHeartNumLv_ + add, 0, Const.cPlayerHeartNumLvMax);
	}
	public void addPlayerBulletChargeLv(int add) {
		mPlayerBulletChargeLv_ = Mathf.Clamp(mPlayerBulletChargeLv_ + add, 0, Const.cPlayerBulletChargeLvMax);
	}
	/// <summary>
	/// Coins never go below 0 or above cCoinMax; a spend beyond the balance leaves 0 rather than
	/// failing.
	/// </summary>
	public void addCoinNum(int add) {
		mCoinNum_ = Mathf.Clamp(mCoinNum_ + add, 0, Const.cCoinMax);
	}
	public void set1stPlayDone() {
		mIs1stPlay_ = false;
	}
	public void openShop() {
		mIsShopOpen_ = true;
	}
	public void openWorld(int index) {
		mOpenedWorldIndex_ = index;
	}
	public void setHeartMaxPurchased() {
		mIsHeartMaxPurchased_ = true;
	}
	public void setBulletMaxPurchased() {
		mIsBulletMaxPurchased_ = true;
	}
	public void setStaminaInf() {
		mIsStaminaInf_ = true;
	}
	public void setAdsDisable() {
		mIsAdsDisable_ = true;
	}

	/// <summary>
	/// Sums stars over all known levels, skipping any whose name contains "test" or "Test".
	/// </summary>
	public int calcTotalStarNum() {
		int starNum = 0;
		foreach (KeyValuePair<string, Const.LevelState> keyValue in mLevelStateDic_) {
			if (keyValue.Key.Contains("test") || keyValue.Key.Contains("Test")) {
				continue;
			}
			var state = getLevelState(keyValue.Key);
			if (state >= Const.LevelState.Cleared1) {
				// Cleared1 is worth 1 star, and each state above it adds one more.
				starNum += (((int)state) - (int)Const.LevelState.Cleared1 + 1);
			}
		}
		return starNum;
	}

	/// <summary>
	/// Stamina is infinite, full, or cStaminaMax minus the number of whole or partial recovery
	/// intervals still left before the full time.
	/// </summary>
	public int getStaminaNum() {
		if (IsStaminaInf) {
			return Const.cStaminaInfNum;
		}
		// With cStaminaRecoverySeconds 300, diff 300 means 1 point missing and diff 301 means 2.
		int diff = getDiffSecFromNow_(mNextStaminaFullTime_);
		if (diff <= 0) {
			return Const.cStaminaMax;
		}
		/* 1回だけ回復分余分に減った場合でも数値が超えないように */
		int staminaNum = Const.cStaminaMax - ((diff - 1) / Const.cStaminaRecoverySeconds + 1);
		// This happens when the full time lies more than cStaminaMax intervals ahead; the timer is
		// then set to exactly empty, so the count reads 0 and recovery restarts from now.
		if (staminaNum < 0) {
			/* 数値が異常になった場合はリセット */
			mNextStaminaFullTime_ = DateTime.Now + TimeSpan.FromSeconds(Const.cStaminaRecoverySeconds * Const.cStaminaMax);
			staminaNum = 0;
		}
		return staminaNum;
	}
	/// <summary>
	/// Goes through getStaminaNum, which can rewrite the full time if it is out of range.
	/// </summary>
	public bool isStaminaFull() {
		if (IsStaminaInf) {
			return true;
		}
		return getStaminaNum() == Const.cStaminaMax;
	}
	public bool isStaminaEmpty() {
		if (IsStaminaInf) {
			return false;
		}
		return getStaminaNum() == 0;
	}
	/// <summary>
	/// Seconds until the next single point returns; -1 when infinite or full. With interval 300 and
	/// diff 650: (649 % 300) + 1 = 50, then 300 and 300 more.
	/// </summary>
	public int getSecondsForNextRecovery() {
		if (IsStaminaInf) {
			return -1;
		}
		int diff = getDiffSecFromNow_(mNextStaminaFullTime_);
		if (diff <= 0) {
			return -1;
		}
		return ((diff - 1) % Const.cStaminaRecoverySeconds) + 1;
	}
	public void incStamina() {
		if (IsStaminaInf) {
			return;
		}
		if (isStaminaFull()) {
			return;
		}
		// Pulls the full time one interval earlier; if that passes now, the count simply reads
		// full.
		mNextStaminaFullTime_ -= TimeSpan.FromSeconds(Const.cStaminaRecoverySeconds);
	}
	public void decStamina() {
		if (IsStaminaInf) {
			return;
		}
		if (getStaminaNum() == 0) {
			return;
		}
		/* 満タン時に減っていった場合には、先に起動時間を現在時刻に変更 */
		if (isStaminaFull()) {
			// When full, the full time may lie far in the past, and adding one interval to it
			// could still leave it past and change nothing, so it restarts from now.
			mNextStaminaFullTime_ = DateTime.Now;
		}
		mNextStaminaFullTime_ += TimeSpan.FromSeconds(Const.cStaminaRecoverySeconds);
	}

	public bool isStaminaRewardAvailable() {
		return getDiffSecFromNow_(mNextStaminaRewardTime_) <= 0;
	}
	public bool isPowerUpRewardAvailable() {
		return getDiffSecFromNow_(mNextPowerUpRewardTime_) <= 0;
	}
	/// <summary>
	/// Starts the cooldown from now, not from the previous reward time.
	/// </summary>
	public void updateNextStaminaRewardTime() {
		mNextStaminaRewardTime_ = DateTime.Now + TimeSpan.FromSeconds(Const.cStaminaRewardIntervalSeconds);
	}
	public void updateNextPowerUpRewardTime() {
		mNextPowerUpRewardTime_ = DateTime.Now + TimeSpan.FromSeconds(Const.cPowerUpRewardIntervalSeconds);
	}
	/// <summary>
	/// Setting the time to now makes the diff 0, which already counts as available.
	/// </summary>
	public void forceSetStaminaRewardAvailable() {
		mNextStaminaRewardTime_ = DateTime.Now;
	}
	public void forceSetPowerUpRewardAvailable() {
		mNextPowerUpRewardTime_ = DateTime.Now;
	}

	public bool isLoginBonusAvailable() {
		// Logs both times for debugging before the check.
		Debug.Log("SaveDataMgr.isLoginBonusAvailable()"
			+ "\n  Now = " + DateTime.Now.ToString()
			+ "\n  Next = " + mNextLoginBonusTime_.ToString()
		);
		return getDiffSecFromNow_(mNextLoginBonusTime_) <= 0;
	}

	public void updateNextLoginBonusTime() {
		// Targets 04:00 local time today. At 03:30 the next bonus is today at 04:00; at 10:00, or
		// exactly at 04:00, it is tomorrow at 04:00.
		DateTime nextTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 4, 0, 0);
		if (getDiffSecFromNow_(nextTime) <= 0) {
			mNextLoginBonusTime_ = nextTime.AddDays(1);
		} else {
			mNextLoginBonusTime_ = nextTime;
		}
		Debug.Log("SaveDataMgr.updateNextLoginBonusTime()"
			+ "\n  Now = " + DateTime.Now.ToString()
			+ "\n  Next = " + mNextLoginBonusTime_.ToString()
		);
	}
	public void forceSetLoginBonusAvailable() {
		mNextLoginBonusTime_ = DateTime.Now;
	}
}
