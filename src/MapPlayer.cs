/*
 * Places the map player marker at the next level to play, or beside the gate that must be opened
 * next. After the Prologue scene, the sprite also runs in from the left. updatePos reads
 * MapMgr.getMaxClearedLevelNo, which is ready after MapMgr's Awake, and the saved opened-world
 * index. MapMgr calls it again when the OpenWorld dialog shows.
 */
using UnityEngine;

public class MapPlayer : MonoBehaviour {
     GameObject mSprite_;
     private bool mIsAfterPrologue_;

	// Use this for initialization
	void Start () {
          mSprite_ = transform.Find( "PlayerSprite" ).gameObject;
          updatePos();
          mSprite_.GetComponent<Animator>().SetFloat( "WaitSpeed" , 0.9f );

          // After Prologue, the sprite starts 5 units to the left of the marker and plays the run
          // animation.
          if( SceneMgr.Instance.isExistPrevScene() && SceneMgr.Instance.getPrevSceneName() == "Prologue" ) {
               mIsAfterPrologue_ = true;
               mSprite_.GetComponent<Animator>().SetTrigger( "TrgRun" );
               Vector2 spos = mSprite_.transform.localPosition;
               spos.x = -5.0f;
               mSprite_.transform.localPosition = spos;
          }
	}
	
	// Update is called once per frame
	void Update () {
          if( mIsAfterPrologue_ ) {
               Vector2 spos = mSprite_.transform.localPosition;
               // Moves 10 units per second, so it travels from -5 to 0 in half a second. There it
               // clamps, ends the run-in and restarts the Wait animation.
               spos.x += 10.0f * Time.deltaTime;
               if( spos.x >= 0.0f ) {
                    spos.x = 0.0f;
                    mIsAfterPrologue_ = false;
                    mSprite_.GetComponent<Animator>().Play( "Wait" , 0 , 0.0f );
               }
               mSprite_.transform.localPosition = spos;
          }
	}

     public void updatePos() {
          GameObject target = null;
          Vector2 add = new Vector2( 0.0f , 0.0f );
          bool isFlip = false;
          int maxClearedNo = GameObject.Find( "MapMgr" ).GetComponent<MapMgr>().getMaxClearedLevelNo();
          // A maximum that is a multiple of cLevelNumInWorld means a world's last level is
          // cleared. If the next world is unopened, the marker goes one unit below
          // Gate_(worldIndex - 1), on the side the balloon faces. For example, 2 ×
          // cLevelNumInWorld targets Gate_1.
          if( maxClearedNo % Common.Const.cLevelNumInWorld == 0 ) {
               int worldIndex = maxClearedNo / Common.Const.cLevelNumInWorld;
               if( worldIndex > SaveDataMgr.Instance.OpenedWorldIndex ) {
                    target = GameObject.Find( "Gate_" + (worldIndex - 1) );
                    add.y = -1.0f;
                    if( target.transform.Find("Balloon_00").transform.localScale.x > 0.0f ) {
                         add.x = 1.0f;
                    } else {
                         add.x = -1.0f;
                    }
               } else {
                    target = GameObject.Find( "MapCircle_" + (maxClearedNo + 1) );
                    isFlip = target.GetComponent<MapCircle>().IsPlayerFlip;
               }
          } else {
               target = GameObject.Find( "MapCircle_" + (maxClearedNo + 1) );
               isFlip = target.GetComponent<MapCircle>().IsPlayerFlip;
          }
          Vector2 pos = transform.position;
          pos.x = target.transform.position.x + add.x;
          pos.y = target.transform.position.y + add.y;
          transform.position = pos;

          Vector2 scale = transform.localScale;
          // x is rebuilt from y and negated for a flip, so repeated calls never stack flips.
          scale.x = ( isFlip ) ? scale.y * -1.0f : scale.y;
          transform.localScale = scale;
     }
}
