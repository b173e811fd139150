using System;
using System.Collections.Generic;
using System.IO;
using Common;
using UnityEngine;
using Xunit;

public class SaveDataTests : SceneTest
{
	static readonly int R = Const.cStaminaRecoverySeconds;

	[Fact]
	public void SavedDataIsLoadedByTheNextRun()
	{
		Load("Title", () => { });
		SaveDataMgr.Instance.addCoinNum(120);
		SaveDataMgr.Instance.save();

		EngineLoop.Reset();
		Load("Title", () => { });
		Assert.Equal(120, SaveDataMgr.Instance.CoinNum);
	}

	[Fact]
	public void LevelStatesAndFlagsAreSavedLoadedAndReset()
	{
		string dir = Path.Combine(Resources.Root, "Levels");
		bool madeDir = !Directory.Exists(dir);
		string file = Path.Combine(dir, "level_0010.tmx.xml");
		bool madeFile = !File.Exists(file);
		if (madeFile) { Directory.CreateDirectory(dir); File.WriteAllText(file, "<map/>"); }
		try
		{
			Load("Title", () => { });
			SaveDataMgr save = SaveDataMgr.Instance;
			save.setLevelState("level_0010", Const.LevelState.Cleared2);
			save.setStaminaInf();
			save.SeMasterVolume = 0.25f;
			save.updateNextPowerUpRewardTime();
			save.save();

			EngineLoop.Reset();
			Load("Title", () => { });
			save = SaveDataMgr.Instance;
			Assert.Equal(Const.LevelState.Cleared2, save.getLevelState("level_0010"));
			Assert.True(save.IsStaminaInf);
			Assert.Equal(0.25f, save.SeMasterVolume);
			Assert.False(save.isPowerUpRewardAvailable());

			save.reset();
			Assert.Equal(Const.LevelState.Closed, save.getLevelState("level_0010"));
			Assert.True(save.isExistLevel("level_0010"));
			Assert.False(save.IsStaminaInf);
			Assert.Equal(1.0f, save.SeMasterVolume);
			Assert.True(save.isPowerUpRewardAvailable());
			Assert.False(PlayerPrefs.HasKey("IsStaminaInf"));
		}
		finally
		{
			if (madeFile) File.Delete(file);
			if (madeDir) Directory.Delete(dir);
		}
	}

	[Fact]
	public void LevelStatesOnlyRiseAndStarsSkipTestLevels()
	{
		Load("Title", () => { });
		SaveDataMgr save = SaveDataMgr.Instance;
		save.tryUpdateLevelState("level_0010", Const.LevelState.Cleared2);
		save.tryUpdateLevelState("level_0010", Const.LevelState.Played);
		Assert.Equal(Const.LevelState.Cleared2, save.getLevelState("level_0010"));
		save.tryUpdateLevelState("level_0010", Const.LevelState.Cleared3);
		save.setLevelState("level_0020", Const.LevelState.Cleared1);
		save.setLevelState("level_0030", Const.LevelState.Played);
		save.setLevelState("test00", Const.LevelState.Cleared3);
		save.setLevelState("Test01", Const.LevelState.Cleared3);
		Assert.Equal(4, save.calcTotalStarNum());
	}

	[Fact]
	public void StaminaRecoversOverTimeAndCountsDownAndUp()
	{
		PlayerPrefs.SetString("NextStaminaFullTime", DateTime.Now.AddSeconds(2 * R - 10).ToBinary().ToString());
		Load("Title", () => { });
		SaveDataMgr save = SaveDataMgr.Instance;
		Assert.Equal(3, save.getStaminaNum());
		Assert.InRange(save.getSecondsForNextRecovery(), R - 11, R - 10);

		save.decStamina();
		Assert.Equal(2, save.getStaminaNum());
		save.incStamina();
		save.incStamina();
		save.incStamina();
		Assert.True(save.isStaminaFull());
		Assert.Equal(-1, save.getSecondsForNextRecovery());

		save.decStamina();
		Assert.Equal(4, save.getStaminaNum());
		Assert.InRange(save.getSecondsForNextRecovery(), R - 1, R);
		for (int i = 0; i < 5; i++) save.decStamina();
		Assert.True(save.isStaminaEmpty());
		save.incStamina();
		Assert.Equal(1, save.getStaminaNum());

		save.setStaminaInf();
		save.decStamina();
		Assert.Equal(Const.cStaminaInfNum, save.getStaminaNum());
		Assert.False(save.isStaminaEmpty());
	}

	[Fact]
	public void AFullTimeTooFarAheadRestartsStaminaFromEmpty()
	{
		PlayerPrefs.SetString("NextStaminaFullTime", DateTime.Now.AddDays(1).ToBinary().ToString());
		Load("Title", () => { });
		Assert.Equal(0, SaveDataMgr.Instance.getStaminaNum());
		SaveDataMgr.Instance.incStamina();
		Assert.Equal(1, SaveDataMgr.Instance.getStaminaNum());
	}

	[Fact]
	public void RewardTimersAndTheLoginBonusOpenAtTheirTime()
	{
		Load("Title", () => { });
		SaveDataMgr save = SaveDataMgr.Instance;
		Assert.True(save.isStaminaRewardAvailable());
		Assert.True(save.isLoginBonusAvailable());
		save.updateNextStaminaRewardTime();
		save.updateNextPowerUpRewardTime();
		Assert.False(save.isStaminaRewardAvailable());
		Assert.False(save.isPowerUpRewardAvailable());
		save.forceSetStaminaRewardAvailable();
		Assert.True(save.isStaminaRewardAvailable());
		Assert.False(save.isPowerUpRewardAvailable());

		save.updateNextLoginBonusTime();
		Assert.False(save.isLoginBonusAvailable());
		save.save();
		DateTime next = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NextLoginBonusTime")));
		Assert.Equal(new TimeSpan(4, 0, 0), next.TimeOfDay);
		Assert.InRange(next - DateTime.Now, TimeSpan.Zero, TimeSpan.FromDays(1));
		save.forceSetLoginBonusAvailable();
		Assert.True(save.isLoginBonusAvailable());
	}

	[Fact]
	public void PowerUpRewardDrawFollowsTheWeights()
	{
		UnityEngine.Random.InitState(7);
		var counts = new Dictionary<Const.Reward, int>();
		foreach (Const.Reward r in Enum.GetValues(typeof(Const.Reward))) counts[r] = 0;
		for (int i = 0; i < 1000; i++) counts[Util.choosePowerUpReward()]++;
		Assert.InRange(counts[Const.Reward.TrajectoryVisible], 450, 550);
		Assert.InRange(counts[Const.Reward.BulletChargeSpeed20], 350, 450);
		Assert.InRange(counts[Const.Reward.BulletChargeSpeed50], 60, 140);
	}

	[Fact]
	public void RewardVideosNeedTheAdsTheTimerAndAPlayedLevelAfterTen()
	{
		Load("Title", () => { });
		SaveDataMgr save = SaveDataMgr.Instance;
		save.setLevelState(Const.cLevelName[11], Const.LevelState.Played);
		Assert.False(Util.isStaminaRewardVideoAvailable());

		Load("Map", () => Obj("AdListener", null, typeof(ELDETEC.AdListener)));
		Assert.True(Util.isStaminaRewardVideoAvailable());
		Assert.True(Util.isPowerUpRewardVideoAvailable(11));
		save.setLevelState(Const.cLevelName[10], Const.LevelState.Cleared3);
		Assert.False(Util.isPowerUpRewardVideoAvailable(10));
		Assert.False(Util.isPowerUpRewardVideoAvailable(12));

		save.updateNextStaminaRewardTime();
		save.updateNextPowerUpRewardTime();
		Assert.False(Util.isStaminaRewardVideoAvailable());
		Assert.False(Util.isPowerUpRewardVideoAvailable(11));
	}
}
