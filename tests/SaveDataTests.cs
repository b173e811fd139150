/*
 * Exercises the save-data manager inside a loaded Title scene. Each test loads the scene, changes
 * values through the SaveDataMgr singleton, and checks them either at once or after a simulated
 * next run. That run is save() followed by EngineLoop.Reset() and a second Load, so the values
 * must come back from PlayerPrefs. The stamina tests write the NextStaminaFullTime key before
 * loading, because the manager works out the stamina count from that stored time when it starts.
 */
using System;
using System.IO;
using Common;
using UnityEngine;
using Xunit;

public class SaveDataTests : SceneTest
{
	/// <summary>
	/// Seconds per recovered stamina point. The stamina test puts the full time 2·R−10 seconds
	/// ahead, which leaves two points still recovering and the next one due R−10 seconds from now.
	/// </summary>
	static readonly int R = Const.cStaminaRecoverySeconds;

	[Fact]
	public void SavedDataIsLoadedByTheNextRun()
	{
		Load("Title", () => { });
		SaveDataMgr.Instance.addCoinNum(120);
		SaveDataMgr.Instance.save();

		// After Reset the second Load is expected to build a new manager, so the 120 coins can
		// only come from what save() wrote.
		EngineLoop.Reset();
		Load("Title", () => { });
		Assert.Equal(120, SaveDataMgr.Instance.CoinNum);
	}

	[Fact]
	public void LevelStatesAndFlagsAreSavedLoadedAndReset()
	{
		// A level keeps its state only if its file exists. The file and folder are created only
		// when absent, and the finally block deletes only what this test made, so an existing
		// level file is left in place.
		string dir = Path.Combine(Resources.Root, "Levels"), file = Path.Combine(dir, "level_0010.tmx.xml");
		bool madeDir = !Directory.Exists(dir), made = !File.Exists(file);
		if (made) { Directory.CreateDirectory(dir); File.WriteAllText(file, "<map/>"); }
		try
		{
			Load("Title", () => { });
			SaveDataMgr.Instance.setLevelState("level_0010", Const.LevelState.Cleared2);
			SaveDataMgr.Instance.setStaminaInf();
			SaveDataMgr.Instance.SeMasterVolume = 0.25f;
			SaveDataMgr.Instance.save();

			EngineLoop.Reset();
			Load("Title", () => { });
			SaveDataMgr save = SaveDataMgr.Instance;
			Assert.Equal(Const.LevelState.Cleared2, save.getLevelState("level_0010"));
			Assert.True(save.IsStaminaInf);
			Assert.Equal(0.25f, save.SeMasterVolume);

			// reset returns every value to its default and removes the IsStaminaInf key rather
			// than writing false to it.
			save.reset();
			Assert.Equal(Const.LevelState.Closed, save.getLevelState("level_0010"));
			Assert.False(save.IsStaminaInf);
			Assert.Equal(1.0f, save.SeMasterVolume);
			Assert.False(PlayerPrefs.HasKey("IsStaminaInf"));
		}
		finally
		{
			if (made) File.Delete(file);
			if (madeDir) Directory.Delete(dir);
		}
	}

	[Fact]
	public void LevelStatesOnlyRiseAndStarsSkipTestLevels()
	{
		Load("Title", () => { });
		SaveDataMgr save = SaveDataMgr.Instance;
		// tryUpdateLevelState keeps the higher state, so the later Played does not lower Cleared2.
		save.tryUpdateLevelState("level_0010", Const.LevelState.Cleared2);
		save.tryUpdateLevelState("level_0010", Const.LevelState.Played);
		Assert.Equal(Const.LevelState.Cleared2, save.getLevelState("level_0010"));
		save.setLevelState("level_0020", Const.LevelState.Cleared1);
		save.setLevelState("level_0030", Const.LevelState.Played);
		save.setLevelState("test00", Const.LevelState.Cleared3);
		// Cleared2 gives 2 stars, Cleared1 gives 1 and Played gives 0. test00 is skipped even
		// though it is Cleared3, for a total of 3.
		Assert.Equal(3, save.calcTotalStarNum());
	}

	[Fact]
	public void StaminaRecoversOverTimeAndCountsDownAndUp()
	{
		PlayerPrefs.SetString("NextStaminaFullTime", DateTime.Now.AddSeconds(2 * R - 10).ToBinary().ToString());
		Load("Title", () => { });
		SaveDataMgr save = SaveDataMgr.Instance;
		Assert.Equal(3, save.getStaminaNum());
		// The one-second range allows for a second ticking between writing the key and reading the
		// timer.
		Assert.InRange(save.getSecondsForNextRecovery(), R - 11, R - 10);
		// From 3, three increments reach full. The decrement below then gives 4, so the increments
		// stop at a full count of five, and the five further decrements reach empty with one to
		// spare.
		save.incStamina();
		save.incStamina();
		save.incStamina();
		Assert.True(save.isStaminaFull());

		save.decStamina();
		Assert.Equal(4, save.getStaminaNum());
		for (int i = 0; i < 5; i++) save.decStamina();
		Assert.True(save.isStaminaEmpty());

		save.setStaminaInf();
		// With infinite stamina the decrement is ignored and the count reads as cStaminaInfNum.
		save.decStamina();
		Assert.Equal(Const.cStaminaInfNum, save.getStaminaNum());
	}

	[Fact]
	public void AFullTimeTooFarAheadRestartsStaminaFromEmpty()
	{
		// A full time a day ahead is not accepted, so stamina starts from 0 and counts up from
		// there.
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
		save.updateNextStaminaRewardTime();
		save.updateNextPowerUpRewardTime();
		// Only the stamina timer is forced open; the power-up timer stays in the future that was
		// just set.
		save.forceSetStaminaRewardAvailable();
		Assert.True(save.isStaminaRewardAvailable());
		Assert.False(save.isPowerUpRewardAvailable());

		Assert.True(save.isLoginBonusAvailable());
		save.updateNextLoginBonusTime();
		Assert.False(save.isLoginBonusAvailable());
		save.save();
		// The next login time is stored as DateTime.ToBinary text. It must fall at 04:00 and
		// within the next 24 hours.
		DateTime next = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NextLoginBonusTime")));
		Assert.Equal(new TimeSpan(4, 0, 0), next.TimeOfDay);
		Assert.InRange(next - DateTime.Now, TimeSpan.Zero, TimeSpan.FromDays(1));
	}

	[Fact]
	public void PowerUpRewardDrawFollowsTheWeights()
	{
		// A fixed seed makes the 1000 draws repeatable. The ranges allow ±50 around shares of
		// about 50%, 40% and 10% for the first three rewards.
		UnityEngine.Random.InitState(7);
		var counts = new int[5];
		for (int i = 0; i < 1000; i++) counts[(int)Util.choosePowerUpReward()]++;
		Assert.InRange(counts[0], 450, 550);
		Assert.InRange(counts[1], 350, 450);
		Assert.InRange(counts[2], 60, 140);
	}

	[Fact]
	public void RewardVideosNeedTheAdsTheTimerAndAPlayedLevelAfterTen()
	{
		Load("Title", () => { });
		SaveDataMgr save = SaveDataMgr.Instance;
		save.setLevelState(Const.cLevelName[11], Const.LevelState.Played);
		save.setLevelState(Const.cLevelName[10], Const.LevelState.Cleared3);
		// Without an AdListener in the scene, no reward video is offered.
		Assert.False(Util.isStaminaRewardVideoAvailable());

		Load("Map", () => Obj("AdListener", null, typeof(ELDETEC.AdListener)));
		Assert.True(Util.isStaminaRewardVideoAvailable());
		// Level 11 is only Played, so it is offered. Level 10 is already Cleared3 and level 12 has
		// no state, so neither is.
		Assert.True(Util.isPowerUpRewardVideoAvailable(11));
		Assert.False(Util.isPowerUpRewardVideoAvailable(10));
		Assert.False(Util.isPowerUpRewardVideoAvailable(12));

		save.updateNextStaminaRewardTime();
		save.updateNextPowerUpRewardTime();
		// Moving the timers into the future closes both videos.
		Assert.False(Util.isStaminaRewardVideoAvailable());
		Assert.False(Util.isPowerUpRewardVideoAvailable(11));
	}
}
