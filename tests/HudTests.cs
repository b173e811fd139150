using System.Linq;
using System.Reflection;
using Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests : SceneTest
{
	[Fact]
	public void LosingAHeartBlinksItsIconThenHidesIt()
	{
		UIHeart hearts = null;
		Load("Game", () =>
		{
			GameObject icon = EngineLoop.Prefab("Heart");
			Obj("Dead", icon);
			hearts = Obj("UIHearts", null, typeof(UIHeart)).GetComponent<UIHeart>();
			hearts.mHeartIcon = icon;
		});
		// One frame lets UIHeart lay out its icons, two of them here.
		EngineLoop.Step();
		Transform[] icons = hearts.transform.Cast<Transform>().ToArray();
		Assert.Equal(2, icons.Length);

		hearts.damage();
		Assert.True(hearts.isAlive());
		string blink = "";
		for (int i = 0; i < 15; i++)
		{
			EngineLoop.Step();
			blink += icons[1].Find("Dead").gameObject.activeSelf ? "X" : "-";
		}
		// The lost heart's Dead overlay starts off, then shows for two frames and hides for two.
		// By frame 15 the whole icon is hidden.
		Assert.Equal("-XX--XX--XX--XX", blink);
		Assert.False(icons[1].gameObject.activeSelf);

		hearts.damage();
		Assert.False(hearts.isAlive());
	}

	static UIBullet Bullets(Const.Reward reward, GameMgr.GameState state)
	{
		Static.GivenReward = reward;
		UIBullet bullets = null;
		Load("Game", () =>
		{
			var gameMgr = Obj("GameMgr", null, typeof(GameMgr)).GetComponent<GameMgr>();
			// Disabled so GameMgr's own updates can't change the state written to its private
			// field below.
			gameMgr.enabled = false;
			typeof(GameMgr).GetField("mCurGameState_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gameMgr, state);
			GameObject icon = EngineLoop.Prefab("Bullet");
			icon.AddComponent<Image>();
			bullets = Obj("UIBullets", null, typeof(UIBullet)).GetComponent<UIBullet>();
			Obj("ChargeBar", bullets.gameObject);
			bullets.mBulletIcon = icon;
			bullets.mUsableWeaponSprite = new Sprite();
			bullets.mNoUsableWeaponSprite = new Sprite();
		});
		EngineLoop.Step();
		return bullets;
	}

	static int FramesToRechargeOne(UIBullet bullets)
	{
		bullets.shot();
		bullets.shot();
		int frames = 0;
		// Capped at 500 frames, which is what comes back when the charge never finishes, as in
		// Pause.
		while (!bullets.isEnableShot() && frames < 500) { EngineLoop.Step(); frames++; }
		return frames;
	}

	[Fact]
	public void ShotsAreSpentAndRechargedAtTheChargeSpeed()
	{
		PlayerPrefs.SetInt("PlayerBulletNumLv", 1);
		UIBullet bullets = Bullets(Const.Reward.None, GameMgr.GameState.Game);
		Image[] icons = bullets.GetComponentsInChildren<Image>();
		bullets.shot();
		Assert.Same(bullets.mUsableWeaponSprite, icons[0].sprite);
		Assert.Same(bullets.mNoUsableWeaponSprite, icons[1].sprite);
		Assert.Equal(50, FramesToRechargeOne(bullets));
		EngineLoop.Step(25);
		// Halfway through the next 50-frame charge the bar is at 0.5. When that charge completes,
		// the second icon is usable again and the bar is back to 0.
		Assert.Equal(0.5f, bullets.transform.Find("ChargeBar").localScale.x, 2);
		EngineLoop.Step(25);
		Assert.Same(bullets.mUsableWeaponSprite, icons[1].sprite);
		Assert.Equal(0f, bullets.transform.Find("ChargeBar").localScale.x);

		// Against the base 50 frames, 50 / 1.2 ≈ 41.7 rounds up to 42 and 50 / 1.5 ≈ 33.3 rounds
		// up to 34.
		Assert.Equal(42, FramesToRechargeOne(Bullets(Const.Reward.BulletChargeSpeed20, GameMgr.GameState.Game)));
		Assert.Equal(34, FramesToRechargeOne(Bullets(Const.Reward.BulletChargeSpeed50, GameMgr.GameState.Game)));
		Assert.Equal(500, FramesToRechargeOne(Bullets(Const.Reward.None, GameMgr.GameState.Pause)));
	}
}
