/*
 * Runs the world map scene. Awake finds the highest cleared level and opens the next one. Start
 * and taps on levels or gates fill a small queue of dialogs, which DialogMgr shows one at a time.
 * Update shows the queue head after a short delay, pausing time and map input, then applies the
 * dialog's result and pops the head. Any scene change sets mIsTransitScene_, which stops further
 * dialogs from pausing the map.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class MapMgr : MonoBehaviour {
     /// <summary>
     /// When true, opening a world enters the Interlude scene. The OpenWorld dialog is then queued
     /// by Start when the map loads again after Interlude, not directly by requestOpenWorld.
     /// </summary>
     private static readonly bool INTERLUDE_ENABLE = true;

     public GameObject mDialogMgr;
     private DialogMgr mDialogMgrScript_;
     private MapCircle[] mMapCircles_;
     private Gate[] mGates_;

     /// <summary>
     /// Kinds of queued dialog. None marks an empty slot, and slot 0 being None means the queue is
     /// empty.
     /// </summary>
     private enum DialogType {
          None,
          PlayLevel,
          CantPlayLevel,
          OpenShop,
          OpenWorld,
          CantOpenWorld,
          WorldNotReady,
          GetStamina,
          LoginBonus
     };
     /// <summary>
     /// The queue holds at most four dialogs. pushDialogQueue_ does not check the bound: Start queues
     /// at most three, and a tap on a level or a gate queues one only while the queue is empty.
     /// </summary>
     private static readonly int cDialogQueueSize = 4;
     private DialogType[] mDialogType_ = new DialogType[cDialogQueueSize];
     /// <summary>
     /// Highest level number among map circles whose saved state is at least Cleared1. Awake
     /// computes it, and it stays 0 if no level is cleared.
     /// </summary>
     private int mMaxClearedLevelNo_;
     /// <summary>
     /// Set only when a PlayLevel dialog is queued, and -1 until then.
     /// </summary>
     private int mSelectedLevelNo_ = -1;
     private string mSelectedLevelName_;

     /// <summary>
     /// Number of queued dialogs, which is also the slot the next push writes to.
     /// </summary>
     private int mDialogQueueNum;
     /// <summary>
     /// Once set, pause_(true) does nothing, so no dialog can open while a scene change is pending.
     /// Nothing in this class clears it.
     /// </summary>
     private bool mIsTransitScene_;

     private GameObject mShopButton_;
     private GameObject mShopBalloon_;
     /// <summary>
     /// Counts up while no dialog is on screen, and the queue head is shown once it passes 0.2.
     /// OpenShop starts it at -1, giving the shop button animation time before the dialog appears.
     /// </summary>
     private float mDialogWait_;

     /// <summary>
     /// Copy of the saved opened-world index. It is updated when requestOpenWorld opens a world.
     /// </summary>
     private int mOpenedWorldIndex_;

     /// <summary>
     /// Awake runs before any Start in the loaded scene. That way the text table is read, and
     /// mMaxClearedLevelNo_ is ready, before MapPlayer.Start asks for it.
     /// </summary>
     private void Awake() {
          ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.Read("Texts/game_texts");

          mMapCircles_ = GameObject.Find( "MapCircle" ).GetComponentsInChildren<MapCircle>();
          mGates_ = GameObject.Find( "Gate" ).GetComponentsInChildren<Gate>();

          mMaxClearedLevelNo_ = 0;
          // Circles at or below the current maximum are skipped, so the result is the highest
          // cleared number whatever the circle order. For example, cleared levels 1, 2 and 5 give
          // 5.
          foreach( var mc in mMapCircles_ ) {
               if( mc.LevelNo <= mMaxClearedLevelNo_ ) {
                    continue;
               }
               string name = levelNoToLevelName_( mc.LevelNo );
               Common.Const.LevelState state = SaveDataMgr.Instance.getLevelState( name );
               if( state >= Common.Const.LevelState.Cleared1 ) {
                    mMaxClearedLevelNo_ = mc.LevelNo;
               }
          }
          Debug.Log( "[MapMgr] MaxClearedLevelNo = " + mMaxClearedLevelNo_ );

          // The level after the maximum is marked Opened. Past the end of cLevelName the name is
          // empty, so nothing is opened after the last level.
          string nextLevelName = levelNoToLevelName_( mMaxClearedLevelNo_ + 1 );
          if( nextLevelName != string.Empty ) {
               SaveDataMgr.Instance.tryUpdateLevelState( nextLevelName , Common.Const.LevelState.Opened );
               Debug.Log( "[MapMgr] Next Level( " + (mMaxClearedLevelNo_+1) + " : " + nextLevelName + " ) Opened" );
          }
     }

	// Use this for initialization
	void Start () {
          ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.ApplyAllUIText();

          if( mDialogMgr != null ) {
               mDialogMgrScript_ = mDialogMgr.GetComponent<DialogMgr>();
          }

          for( int i = 0; i < cDialogQueueSize; ++i ) {
               mDialogType_[i] = DialogType.None;
          }

          mShopButton_ = GameObject.Find( "ShopButton" );
          // Transform.Find also finds an inactive child, so this works even if the balloon starts
          // hidden.
          mShopBalloon_ = mShopButton_.transform.Find( "ShopBalloon" ).gameObject;

          if( SaveDataMgr.Instance.IsShopOpen ) {
               mShopButton_.SetActive( true );
          } else {
               mShopButton_.SetActive( false );
               // The shop is unopened but its unlock level is cleared, so OpenShop is queued. With
               // the timer at -1, the button pops in when the timer reaches -0.5 and the dialog
               // shows once it passes 0.2, which takes 1.2 seconds of deltaTime.
               string name = levelNoToLevelName_( Common.Const.cShopOpenLevelIndex );
               Common.Const.LevelState state = SaveDataMgr.Instance.getLevelState( name );
               if( state >= Common.Const.LevelState.Cleared1 ) {
                    pushDialogQueue_( DialogType.OpenShop );
                    mDialogWait_ = -1.0f;
               }
          }

          mOpenedWorldIndex_ = SaveDataMgr.Instance.OpenedWorldIndex;

          // requestOpenWorld enters Interlude after opening a world, so arriving back from
          // Interlude queues the OpenWorld dialog.
          if( SceneMgr.Instance.isExistPrevScene() && SceneMgr.Instance.getPrevSceneName() == "Interlude" ) {
               pushDialogQueue_( DialogType.OpenWorld );
          }

          // The login bonus is offered only when the level at index 1 of cLevelName is at least
          // Opened.
          if( SaveDataMgr.Instance.isLoginBonusAvailable() ) {
               Common.Const.LevelState state = SaveDataMgr.Instance.getLevelState( Common.Const.cLevelName[1] );
               if( state >= Common.Const.LevelState.Opened ) {
                    pushDialogQueue_( DialogType.LoginBonus );
               }
          }

          // The back button stays visible only in debug builds.
          if( !Debug.isDebugBuild ) {
               GameObject.Find( "BackButtonCanvas" ).transform.Find( "Button" ).gameObject.SetActive( false );
          }

          if( !SoundMgr.Instance.isBgmPlaying() ) {
               SoundMgr.Instance.playBgm( Common.Const.BGM.Map );
          }

          Debug.Log( "[MapMgr] Star Num = " + SaveDataMgr.Instance.calcTotalStarNum() );
	}
	
	// Update is called once per frame
	void Update () {
          if( !SoundMgr.Instance.isBgmPlaying() ) {
               SoundMgr.Instance.playBgm( Common.Const.BGM.Map );
          }

          checkShopBalloon_();

          // The queue head is shown only while no dialog is on screen. The timer builds up until
          // it passes 0.2, then the matching dialog is set up and pause_(true) activates it.
          if( mDialogMgr.activeInHierarchy == false && mDialogType_[0] != DialogType.None ) {
               mDialogWait_ += Time.deltaTime;
               if( mDialogWait_ > 0.2f ) {
                    if( mDialogType_[0] == DialogType.PlayLevel ) {
                         var nextState = SaveDataMgr.Instance.getLevelState( mSelectedLevelName_ );
                         bool isPowerUpVideoAvailable = Common.Util.isPowerUpRewardVideoAvailable( mSelectedLevelNo_ );
                         // GivenReward is reset to None each time this dialog opens.
                         // onRewardedPowerUp_ is passed as the video callback that sets it.
                         mDialogMgrScript_.setupLvInfo( mSelectedLevelNo_ , nextState , isPowerUpVideoAvailable , onRewardedPowerUp_ );
                         Common.Static.GivenReward = Common.Const.Reward.None;
                    } else if( mDialogType_[0] == DialogType.CantPlayLevel ) {
                         bool isStaminaVideoAvailable = Common.Util.isStaminaRewardVideoAvailable();
                         mDialogMgrScript_.setupNoStamina( ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "map_dlg_no_stamina" ) , isStaminaVideoAvailable , onRewardedGetStamina_ );
                    } else if( mDialogType_[0] == DialogType.OpenShop ) {
                         // The shop is opened and saved when this dialog is shown, not when it is
                         // closed.
                         SaveDataMgr.Instance.openShop();
                         SaveDataMgr.Instance.save();
                         mShopButton_.SetActive( true );
                         mDialogMgrScript_.setupImg( "ShopOpen_00" , ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "map_dlg_shop_open" ) , ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "cmn_ok" ) );
                    } else if( mDialogType_[0] == DialogType.OpenWorld ) {
                         // The marker is moved again because MapPlayer.updatePos depends on the
                         // saved opened-world index.
                         GameObject.Find( "Player" ).GetComponent<MapPlayer>().updatePos();
                         mDialogMgrScript_.setupImg( "WorldOpen_00" , ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "map_dlg_next_world" ) , ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "cmn_ok" ) );
                    } else if( mDialogType_[0] == DialogType.CantOpenWorld ) {
                         mDialogMgrScript_.setupAlt1( ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "map_dlg_cant_open_world" ) , ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "cmn_ok" ) );
                    } else if( mDialogType_[0] == DialogType.WorldNotReady ) {
                         mDialogMgrScript_.setupAlt1( ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "map_dlg_world_not_ready" ) , ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "cmn_ok" ) );
                    } else if( mDialogType_[0] == DialogType.GetStamina ) {
                         mDialogMgrScript_.setupNoStamina( ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "map_dlg_get_stamina" ) , false , null );
                    } else if( mDialogType_[0] == DialogType.LoginBonus ) {
                         int bonusCount = SaveDataMgr.Instance.LoginBonusCount;
                         int coinNum = Common.Const.GetLoginBonusCoinNum( bonusCount );
                         mDialogMgrScript_.setupLoginBonus( coinNum );
                    }
     
                    pause_( true );
                    mDialogWait_ = 0.0f;
               } else {
                    // While OpenShop waits, the hidden button appears at 1.5 scale once the timer
                    // reaches -0.5. It then shrinks by 8% per frame: 1.38, 1.27, 1.17, 1.07, then
                    // 0.99, which is clamped to 1.0.
                    if( mDialogType_[0] == DialogType.OpenShop ) {
                         if( mShopButton_.activeInHierarchy == false ) {
                              if( mDialogWait_ >= -0.5f ) {
                                   mShopButton_.SetActive( true );
                                   Vector2 scale = mShopButton_.transform.localScale;
                                   scale.x = scale.y = 1.5f;
                                   mShopButton_.transform.localScale = scale;
                                   SoundMgr.Instance.playSE( Common.Const.SE.PrologueBlink , 1.0f );
                              }
                         } else {
                              var sc = mShopButton_.transform.localScale;
                              if( sc.x > 1.0f ) {
                                   sc.x = sc.y = sc.x * 0.92f;
                                   if( sc.x <= 1.0f ) {
                                        sc.x = sc.y = 1.0f;
                                   }
                                   mShopButton_.transform.localScale = sc;
                              }
                         }
                    }
               }
          } else {
               // While a dialog is on screen its result is polled. Any result other than None
               // unpauses the map and is handled according to the queue head.
               if( mDialogMgr.activeInHierarchy == true ) {
                    var result = mDialogMgrScript_.popResult();
                    if( result != DialogMgr.Result.None ) {
                         pause_( false );

                         // An empty queue with a dialog open can only mean the pause dialog from
                         // onClickPauseButton, and its Alt1 button returns to Title.
                         if( mDialogType_[0] == DialogType.None && result == DialogMgr.Result.ClickAlt1Btn ) {
                              SceneMgr.Instance.transitScene( "Title" , false , false );
                         } else if( mDialogType_[0] == DialogType.PlayLevel && result == DialogMgr.Result.ClickLvInfoPlay ) {
                              loadLevel_( mSelectedLevelName_ , mSelectedLevelNo_ );
                         } else if( mDialogType_[0] == DialogType.LoginBonus ) {
                              int bonusCount = SaveDataMgr.Instance.LoginBonusCount;
                              int coinNum = Common.Const.GetLoginBonusCoinNum( bonusCount );
                              SaveDataMgr.Instance.addCoinNum( coinNum );
                              SaveDataMgr.Instance.updateNextLoginBonusTime();
                              SaveDataMgr.Instance.LoginBonusCount++;
                              SaveDataMgr.Instance.save();
                              GameObject.Find( "UICoin" ).GetComponent<UICoin>().updateCoinNum();

                              SoundMgr.Instance.playSE( Common.Const.SE.ShopPurchase , 1.0f );
                         }

                         // Every queued dialog's result pops the head, whatever button was pressed;
                         // the pause dialog is not queued, so its result pops nothing.
                         if( mDialogType_[0] != DialogType.None ) {
                              popDialogQueue_();
                         }
                    }
               } else {
                    bool isPauseDown = Input.GetKeyDown( KeyCode.Escape );
                    if( isPauseDown ) {
                         onClickPauseButton();
                    }
               }
          }
	}

     /// <summary>
     /// Runs action after waitTime seconds of scaled time, so a changed time scale stretches or
     /// shrinks the delay.
     /// </summary>
     System.Collections.IEnumerator delayMethod_( float waitTime , System.Action action ) {
          yield return new WaitForSeconds( waitTime );
          action();
     }

     /// <summary>
     /// Shows or hides the dialog and stops or resumes map input together. A pending scene change
     /// blocks pausing but never unpausing.
     /// </summary>
     private void pause_( bool isPause ) {
          if( mIsTransitScene_ && isPause ) {
               return;
          }

          mDialogMgr.SetActive( isPause );
          stopTime_( isPause );
     }

     /// <summary>
     /// Stopping sets the pause time scale and disables every MapCircle and Gate script, their
     /// colliders and MapBG. Resuming restores the default time scale and enables them all again.
     /// </summary>
     private void stopTime_( bool isStop ) {
          if( isStop ) {
               Time.timeScale = Common.Const.cTimeScale_Pause;
               foreach( var mc in mMapCircles_ ) {
                    mc.enabled = false;
                    mc.gameObject.GetComponent<Collider2D>().enabled = false;
               }
               foreach( var gate in mGates_ ) {
                    gate.enabled = false;
                    gate.gameObject.GetComponent<Collider2D>().enabled = false;
               }
               GameObject.Find( "MapBG" ).GetComponent<MapBG>().enabled = false;
          } else {
               Time.timeScale = Common.Const.cTimeScale_Default;
               foreach( var mc in mMapCircles_ ) {
                    mc.enabled = true;
                    mc.gameObject.GetComponent<Collider2D>().enabled = true;
               }
               foreach( var gate in mGates_ ) {
                    gate.enabled = true;
                    gate.gameObject.GetComponent<Collider2D>().enabled = true;
               }
               GameObject.Find( "MapBG" ).GetComponent<MapBG>().enabled = true;
          }
     }

     /// <summary>
     /// Marks a scene change, spends one stamina and saves. It then stores levelNo in
     /// Common.Static.SelectedLevelNo, which MapCreator reads to choose the level, and changes to
     /// Game after 0.3 seconds.
     /// </summary>
     private void loadLevel_( string levelName , int levelNo ) {
          mIsTransitScene_ = true;

          SaveDataMgr.Instance.decStamina();
          SaveDataMgr.Instance.save();

          Common.Static.SelectedLevelNo = levelNo;
          StartCoroutine( delayMethod_( 0.3f , () => {
               SceneMgr.Instance.transitScene( "Game" , false , true );
          } ) );
     }

     /// <summary>
     /// Power-up video callback handed to setupLvInfo. It picks a reward into GivenReward, then
     /// updates the next reward time and saves.
     /// </summary>
     private void onRewardedPowerUp_() {
          Common.Static.GivenReward = Common.Util.choosePowerUpReward();
          SaveDataMgr.Instance.updateNextPowerUpRewardTime();
          SaveDataMgr.Instance.save();
     }

     /// <summary>
     /// Stamina video callback. It grants one stamina and saves, then replaces the queue head with
     /// a GetStamina dialog.
     /// </summary>
     private void onRewardedGetStamina_() {
          Common.Static.GivenReward = Common.Const.Reward.GetStamina;
          SaveDataMgr.Instance.incStamina();
          SaveDataMgr.Instance.updateNextStaminaRewardTime();
          SaveDataMgr.Instance.forceSetPowerUpRewardAvailable(); // 見せたい
          SaveDataMgr.Instance.save();
          
          // The dialog is deactivated before the pop, so Update reads no result from it and the
          // pop below is the only one for this dialog.
          mDialogMgr.SetActive( false );
          pause_( false );

          popDialogQueue_(); // PlayLevelがあるので
          pushDialogQueue_( DialogType.GetStamina );
     }

     /// <summary>
     /// Linear search of cLevelName that returns the first matching index, or -1 if the name is
     /// absent.
     /// </summary>
     private int levelNameTolevelNo_( string levelName ) {
          int count = Common.Const.cLevelName.Length;
          for( int i = 0; i < count; ++i ) {
               if( Common.Const.cLevelName[i] == levelName ) {
                    return i;
               }
          }
          return -1;
     }

     /// <summary>
     /// A negative number or one past the end gives an empty string, which callers treat as no
     /// level.
     /// </summary>
     private string levelNoToLevelName_( int levelNo ) {
          if( 0 <= levelNo && levelNo < Common.Const.cLevelName.Length ) {
               return Common.Const.cLevelName[levelNo];
          }
          return string.Empty;
     }

     /// <summary>
     /// Shows the balloon once coins cover the cheaper of the next heart and bullet upgrades. For
     /// example, costs of 300 and 200 with 250 coins show it. A maxed upgrade is left out of the
     /// comparison, and this method never hides the balloon.
     /// </summary>
     private void checkShopBalloon_() {
          if( mShopButton_.activeInHierarchy && mShopBalloon_.activeInHierarchy == false ) {
               int coin = SaveDataMgr.Instance.CoinNum;
               int lowestBuyCost = 999999;
               int heartLv = SaveDataMgr.Instance.PlayerHeartNumLv;
               if( heartLv < Common.Const.cPlayerHeartNumLvMax ) {
                    lowestBuyCost = Common.Const.cPlayerHeartCost[heartLv+1];
               }
               int bulletLv = SaveDataMgr.Instance.PlayerBulletNumLv;
               if( bulletLv < Common.Const.cPlayerBulletNumLvMax ) {
                    int cost = Common.Const.cPlayerBulletCost[bulletLv+1];
                    if( lowestBuyCost > cost ) {
                         lowestBuyCost = cost;
                    }
               }
               if( coin >= lowestBuyCost ) {
                    mShopBalloon_.SetActive( true );
               }
          }
     }

     /// <summary>
     /// Writes at mDialogQueueNum and then advances it.
     /// </summary>
     private void pushDialogQueue_( DialogType dialog ) {
          mDialogType_[mDialogQueueNum++] = dialog;
     }

     /// <summary>
     /// Shifts every slot toward the head, sets the last slot to None and lowers the count. For
     /// example, [OpenShop, LoginBonus, None, None] becomes [LoginBonus, None, None, None].
     /// </summary>
     private void popDialogQueue_() {
          for( int i = 0; i < cDialogQueueSize-1; ++i ) {
               mDialogType_[i] = mDialogType_[i+1];
          }
          mDialogType_[cDialogQueueSize-1] = DialogType.None;
          mDialogQueueNum--;
     }

     // Public

     public int getMaxClearedLevelNo() {
          // MapPlayer.updatePos uses this to place the player.
          return mMaxClearedLevelNo_;
     }

     /// <summary>
     /// Ignored while any dialog is queued. The level loads only when the level info dialog returns
     /// ClickLvInfoPlay, and levelNo indexes cLevelName directly.
     /// </summary>
     public void requestLoadLevel( int levelNo ) {
          if( mDialogType_[0] != DialogType.None ) {
               return;
          }

          if( SaveDataMgr.Instance.isStaminaEmpty() ) {
               pushDialogQueue_( DialogType.CantPlayLevel );
          } else {
               pushDialogQueue_( DialogType.PlayLevel );
               mSelectedLevelName_ = Common.Const.cLevelName[levelNo];
               mSelectedLevelNo_ = levelNo;
          }
     }

     /// <summary>
     /// Returns true only when the world is newly opened. A negative index queues WorldNotReady, an
     /// already opened index only logs a warning, and too few total stars queue CantOpenWorld.
     /// </summary>
     public bool requestOpenWorld( int worldIndex , int needStarNum ) {
          // Ignored while any dialog is queued, as requestLoadLevel ignores level taps.
          if( mDialogType_[0] != DialogType.None ) {
               return false;
          }

          if( worldIndex < 0 ) {
               pushDialogQueue_( DialogType.WorldNotReady );
               return false;
          }

          if( worldIndex <= SaveDataMgr.Instance.OpenedWorldIndex ) {
               Debug.LogWarning( "[MapMgr] World( " + worldIndex + " ) is already opened." );
               return false;
          }

          int starNum = SaveDataMgr.Instance.calcTotalStarNum();
          if( starNum >= needStarNum ) {
               mOpenedWorldIndex_ = worldIndex;
               SaveDataMgr.Instance.openWorld( mOpenedWorldIndex_ );
               SaveDataMgr.Instance.save();

               if( INTERLUDE_ENABLE ) {
                    // Interlude receives the world index minus one, so opening world 2 passes 1.
                    InterludeMgr.SetWorldIndex( worldIndex - 1 );
                    SceneMgr.Instance.transitScene( "Interlude" , false , true );
               } else {
                    pushDialogQueue_( DialogType.OpenWorld );
               }
               return true;
          } else {
               pushDialogQueue_( DialogType.CantOpenWorld );
          }
          return false;
     }

     /// <summary>
     /// The pause dialog is not queued, so Update recognises it by the empty queue.
     /// </summary>
     public void onClickPauseButton() {
          mDialogMgrScript_.setupAlt1( ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "map_dlg_back_to_title" ) , ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText( "cmn_back" ) );
          pause_( true );
     }

     /// <summary>
     /// Setting mIsTransitScene_ blocks new dialogs. The sound plays now, and the scene changes to
     /// Shop 0.3 seconds later.
     /// </summary>
     public void onClickShopButton() {
          mIsTransitScene_ = true;
          StartCoroutine( delayMethod_( 0.3f , () => {
               SceneMgr.Instance.transitScene( "Shop" , false , false );
          } ) );
          SoundMgr.Instance.playSE( Common.Const.SE.MapToShop , 0.6f );
     }

     /// <summary>
     /// Works like the shop button but changes to Setting.
     /// </summary>
     public void onClickSettingButton() {
          mIsTransitScene_ = true;
          StartCoroutine( delayMethod_( 0.3f , () => {
               SceneMgr.Instance.transitScene( "Setting" , false , false );
          } ) );
          SoundMgr.Instance.playSE( Common.Const.SE.MapToShop , 0.6f );
     }
}
