/*
 * Game-wide settings, state and helpers. Const holds the upgrade tables indexed by upgrade level,
 * a level-name table indexed by level number, limits for stamina, coins and time scale, and the
 * enums for level state, rewards, BGM and SE. Static keeps the selected level and the last reward
 * across scene loads. Util picks a weighted random power-up reward from cRewardRate, whose entries
 * line up with the Reward enum by position. It also checks whether an ad video can be shown by
 * combining AdListener readiness with SaveDataMgr cooldowns.
 */
using System;

namespace Common
{
    public static class Const
    {
        /*
         * ログインボーナスでもらえるコインの数を返す
         */
        public static int GetLoginBonusCoinNum(int loginBonusCount)
        {
            int bonusCoinNum = 0;

            // Tiers: 0 gives 10, 1–2 give 30, 3–4 give 50, 5–9 give 100, and 10 or more give 200.
            // A negative count falls into the ≤ 2 branch and gets 30.
            if (loginBonusCount == 0)
            {
                bonusCoinNum = 10;
            }
            else if (loginBonusCount <= 2)
            {
                bonusCoinNum = 30;
            }
            else if (loginBonusCount <= 4)
            {
                bonusCoinNum = 50;
            }
            else if (loginBonusCount <= 9)
            {
                bonusCoinNum = 100;
            }
            else
            {
                bonusCoinNum = 200;
            }

            return bonusCoinNum;
        }

        /// <summary>
        /// Each array is indexed by upgrade level, and the matching LvMax is the last valid index.
        /// </summary>
        public static readonly int[] cPlayerBulletNum = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        public static readonly int[] cPlayerHeartNum = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        /// <summary>
        /// This table has nine entries, so cPlayerBulletChargeLvMax is 8, while the two LvMax
        /// values above are 9.
        /// </summary>
        public static readonly int[] cPlayerBulletChargeSpeed = new int[] { 20, 30, 40, 50, 60, 70, 80, 90, 100 };
        /// <summary>
        /// The cost at index 0 is 0.
        /// </summary>
        public static readonly int[] cPlayerBulletCost = new int[] { 0, 10, 100, 200, 500, 1000, 2000, 5000, 10000, 20000 };
        public static readonly int[] cPlayerHeartCost = new int[] { 0, 50, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000 };
        public static readonly int cPlayerBulletNumLvMax = cPlayerBulletNum.Length - 1;
        public static readonly int cPlayerHeartNumLvMax = cPlayerHeartNum.Length - 1;
        public static readonly int cPlayerBulletChargeLvMax = cPlayerBulletChargeSpeed.Length - 1;

        public static readonly int cCoinMax = 99999; ///< コイン所持数上限
        public static readonly int cStaminaMax = 5; ///< スタミナ所持数上限
        public static readonly int cStaminaRecoveryMinutes = 15; ///< スタミナが1回復するまでの時間[分]
        /// <summary>
        /// 15 × 60 = 900 seconds per stamina point.
        /// </summary>
        public static readonly int cStaminaRecoverySeconds = cStaminaRecoveryMinutes * 60; ///< スタミナが1回復するまでの時間[秒]
        public static readonly int cStaminaInfNum = 99; ///< 表示上のスタミナの∞
        public static readonly float cTimeScale_Default = 1f; ///< 倍速・デフォルト
        public static readonly float cTimeScale_Pause = 0f; ///< 倍速・ポーズ
        public static readonly float cTimeScale_HiSpeed = 1.5f; ///< 倍速・早送り

        public static readonly int cLevelMax = 120;
        public static readonly int cWorldMax = 6;
        /// <summary>
        /// 120 / 6 = 20 levels per world; DialogMgr uses this to work out the world number.
        /// </summary>
        public static readonly int cLevelNumInWorld = cLevelMax / cWorldMax;
        public static readonly int cShopOpenLevelIndex = 3; ///< 新規開放されてるショップのレベル[＝1,20,40,...等]
        /// <summary>
        /// Index 0 is empty, so the table can be indexed directly by 1-based level numbers, as
        /// DialogMgr and Util do with cLevelName[levelNo].
        /// </summary>
        public static readonly string[] cLevelName = new string[] {
            string.Empty,
            "level_0010", "level_0020", "level_0020a", "level_0030", "level_0030a", "level_0031", "level_0031a",
            "level_0032", "level_0032a", "level_0032b", "level_0033", "level_0033a", "level_0040", "level_0041",
            "level_0041a", "level_0050", "level_0051", "level_0052", "level_0052a", "level_0052b", "level_0060",
            "level_0061", "level_0062", "level_0062a", "level_0062b", "level_0062c", "level_0070", "level_0070a",
            "level_0070b", "level_0071", "level_0072", "level_0072a", "level_0072b", "level_0073", "level_0073a",
            "level_0073b", "level_0074", "level_0074a", "level_0074b", "level_0074c", "level_1000", "level_1001",
            "level_1001a", "level_1001b", "level_1001c", "level_1001d", "level_1001e", "level_1002", "level_1002a",
            "level_1002b", "level_1003", "level_1003a", "level_1003b", "level_1004", "level_1004a", "level_1004b",
            "level_1005", "level_1011", "level_1012", "level_1013", "level_1020", "level_1021", "level_1022",
            "level_1023", "level_1024", "level_1025", "level_1026", "level_1030", "level_1030a", "level_1030b",
            "level_1030c", "level_1040", "level_1040a", "level_1040b", "level_1040c", "level_1040d", "level_1041",
            "level_1041a", "level_1041b", "level_1041c", "level_2000", "level_2001", "level_2001a", "level_2001b",
            "level_2001c", "level_2002", "level_2002a", "level_2002b", "level_2010", "level_2010a", "level_2010b",
            "level_2011", "level_2011a", "level_2011b", "level_2012", "level_2012a", "level_2012b", "level_2013",
            "level_2013a", "level_2013b", "level_2020", "level_2021", "level_2022", "level_2022a", "level_2022b",
            "level_2022c", "level_2022d", "level_2023", "level_2023a", "level_2023b", "level_2030", "level_2031",
            "level_2040", "level_2040a", "level_2040b", "level_2041", "level_2041a", "level_2042", "level_2042a", "level_2042b",
        };
        /// <summary>
        /// Callers compare these values with &gt;= (at least Played, at least Cleared2), so their
        /// order must stay as declared.
        /// </summary>
        public enum LevelState
        {
            Closed,
            Opened,
            Played,
            Cleared1,
            Cleared2,
            Cleared3,
        }
        public static readonly int cRewardBasedVideoEnableLevelNo = 10; /// < 広告動画が有効になるLevelNo
        /// <summary>
        /// Indexed by (int)Reward, so the order must match the Reward enum. The rates sum to 100,
        /// and GetStamina and None have weight 0, so choosePowerUpReward never returns them.
        /// </summary>
        public static readonly int[] cRewardRate = { 50, 40, 10, 0, 0 }; ///< 動画再生時に報酬がもらえる割合
        /// <summary>
        /// Also indexed by (int)Reward; the empty keys belong to the two rewards that show no text.
        /// </summary>
        public static readonly string[] cRewardTextKey = { "cmn_reward_trajectory_visible", "cmn_reward_bullet_charge_speed_20", "cmn_reward_bullet_charge_speed_50", string.Empty, string.Empty }; ///< 上から順に「50[%] 軌道が見れる」「40[%] 弾を20秒でチャージ」「10[%] 弾を50秒でチャージ」とする
        /// <summary>
        /// DialogMgr treats GetStamina specially and None as no reward.
        /// </summary>
        public enum Reward
        {
            TrajectoryVisible,
            BulletChargeSpeed20,
            BulletChargeSpeed50,
            GetStamina,
            None,
        }
        public static readonly int cStaminaRewardIntervalMinutes = 60; ///< スタミナ報酬を獲得できる間隔[分]
        public static readonly int cStaminaRewardIntervalSeconds = cStaminaRewardIntervalMinutes * 60; ///< スタミナ報酬を獲得できる間隔[秒]
        public static readonly int cPowerUpRewardIntervalMinutes = 60; ///< パワーアップ報酬を獲得できる間隔[分]
        public static readonly int cPowerUpRewardIntervalSeconds = cPowerUpRewardIntervalMinutes * 60; ///< パワーアップ報酬を獲得できる間隔[秒]

        public enum BGM
        {
            Game, /// GameSceneのBGM
            Map, /// MapSceneのBGM
            Prologue, /// BGM
            /// <summary>
            /// Max is the number of BGM entries and must stay last.
            /// </summary>
            Max, /// 種類数
        }

        public enum SE
        {
            // Dialog
            DialogOpen,
            DialogClick,
            DialogCancel,
            // Game
            GameClear,
            GameStarGet,
            GameStarBonus,
            GameAddCoin,
            GameStaminaGet,
            // Map
            MapCircleTouch,
            MapCircleDecide,
            MapBgScrollUp,
            MapBgScrollDown,
            MapToShop,
            MapOpenWorld,
            MapCantOpenWorld,
            // Shop
            ShopPurchase,
            // UI
            UiStaminaRecover,
            // Game: Player
            PlayerReady,
            PlayerReadyDrag,
            PlayerShot,
            PlayerShotMiss,
            PlayerDamage,
            PlayerRun,
            PlayerBulletGround,
            PlayerBulletBarricade,
            // Game: Enemy
            EnemDefaultHit,
            EnemShieldBreak,
            EnemKiteDagger,
            EnemArcherArrow,
            EnemSwordReflect,
            EnemGunReady,
            EnemGunShot,
            // Prologue
            PrologueEnv,    // 不思議な場所
            PrologueAlert,  // ガーン
            PrologueDamage, // ダメージ
            PrologueBlink,  // リズミカル
            PrologueWind,   // 風
            PrologueFall,   // 落下
            // Game: Player (easter egg)
            Lalalala,

            // Count
            Max,            // 種類数
        }
    }
}

namespace Common
{
    public static class Static
    {
        /// <summary>
        /// Static fields keep their values across scene loads for as long as the app runs.
        /// </summary>
        private static int mSelectedLevelNo_;
        /// <summary>
        /// Starts as None, meaning no reward has been given.
        /// </summary>
        private static Const.Reward mGivenReward_ = Const.Reward.None;

        /*
         * 選択中のレベル番号
         */
        public static int SelectedLevelNo
        {
            get
            {
                return mSelectedLevelNo_;
            }
            set
            {
                mSelectedLevelNo_ = value;
            }
        }

        /*
         * 獲得した報酬
         */
        public static Const.Reward GivenReward
        {
            get
            {
                return mGivenReward_;
            }
            set
            {
                mGivenReward_ = value;
            }
        }
    }
}

namespace Common
{
    public static class Util
    {
        /*
         * 動画再生時のパワーアップの重み付きランダムを行う.
         */
        public static Const.Reward choosePowerUpReward()
        {
            // With the current rates, rateSum is 100.
            int rateSum = 0;
            foreach (Const.Reward i in Enum.GetValues(typeof(Const.Reward)))
            {
                rateSum += Const.cRewardRate[(int)i];
            }

            // The integer Range excludes the upper bound, so rate is between 0 and rateSum - 1.
            int rate = UnityEngine.Random.Range(0, rateSum);
            int buf = rate;
            Const.Reward givenReward = Const.Reward.None;
            // Example: rate 95 fails against 50 (buf becomes 45), fails against 40 (buf becomes
            // 5), then 5 < 10 picks BulletChargeSpeed50. Zero-weight entries never match, because
            // buf is never negative.
            foreach (Const.Reward i in Enum.GetValues(typeof(Const.Reward)))
            {
                if (buf < Const.cRewardRate[(int)i])
                {
                    givenReward = i;
                    break;
                }
                else
                {
                    buf -= Const.cRewardRate[(int)i];
                }
            }

            UnityEngine.Debug.Log("Common.choosePowerUpReward(). rateSsum = " + rateSum + ", rate = " + rate + ", givenReward = " + givenReward.ToString());

            return givenReward;
        }

        /*
		 * 報酬付き広告動画が見れる状態かどうか判定.
         */
        public static bool isRewardBasedVideoAvailable()
        {
            // The instance is null-checked before readiness is asked, so a missing AdListener
            // counts as no video.
            if (ELDETEC.AdListener.Instance != null && ELDETEC.AdListener.Instance.IsLoadedRewardBasedVideo())
            {
                return true;
            }

            return false;
        }

        /*
		 * スタミナ回復用広告動画が見れる状態かどうか判定.
         */
        public static bool isStaminaRewardVideoAvailable()
        {
            if (SaveDataMgr.Instance.isStaminaRewardAvailable() && isRewardBasedVideoAvailable())
            {
                return true;
            }

            return false;
        }

        /*
		 * パワーアップ用広告動画が見れる状態かどうか判定.
         */
        public static bool isPowerUpRewardVideoAvailable(int levelNo)
        {
            // levelNo must be a valid index into cLevelName; the state is read before the
            // conditions below are tested.
            Common.Const.LevelState levelState = SaveDataMgr.Instance.getLevelState(Common.Const.cLevelName[levelNo]);
            // The power-up video is offered only above level 10, only on a level played at least
            // once, and only when the cooldown and an ad load both allow it.
            if (SaveDataMgr.Instance.isPowerUpRewardAvailable() && isRewardBasedVideoAvailable() && levelNo > Common.Const.cRewardBasedVideoEnableLevelNo && levelState >= Common.Const.LevelState.Played)
            {
                return true;
            }

            return false;
        }
    }
}
