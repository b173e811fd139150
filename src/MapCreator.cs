/*
 * Builds a stage when the scene starts. It loads a level through TMXLoad, using the name stored
 * for Common.Static.SelectedLevelNo, and sets the background sprite. It then creates a prefab for
 * each background chip, each terrain or gimmick chip and each character object, all parented under
 * the object named "Level". Chip and type numbers from the level data index the prefab arrays
 * directly, so each array's order must match those numbers.
 */
using UnityEngine;

public class MapCreator : MonoBehaviour {
     /// <summary>
     /// Indexed by background chip number. A negative chip number means an empty cell, and nothing
     /// is spawned for it.
     /// </summary>
     public GameObject[] mBgChips;
     public GameObject[] mTerrainChips;
     /// <summary>
     /// Terrain chip numbers of 16 and up index this array after 16 is subtracted.
     /// </summary>
     public GameObject[] mGimmickChips;
     /// <summary>
     /// Indexed by each character object's type. Every prefab here needs an EnemBase component,
     /// because Start calls setWait on it.
     /// </summary>
     public GameObject[] mCharChips;

	// Use this for initialization
	void Start () {
          TMXLoad tmx = gameObject.GetComponent<TMXLoad>();
          // If the name stored for the selected number is empty, the loader is called with the
          // integer 0 instead of a name.
          string levelName = Common.Const.cLevelName[Common.Static.SelectedLevelNo];
          if(levelName != string.Empty) {
               tmx.loadLevel( levelName );
          } else {
               tmx.loadLevel( 0 );
          }
          TMXLoad.LayerData bg = tmx.getBgData();
          TMXLoad.LayerData terrain = tmx.getTerrainData();
          TMXLoad.ObjectData charData = tmx.getCharData();

          GameObject bgObj = GameObject.Find("BG");
          // The sprite is loaded from Resources under StageBG by the name the loaded level
          // reports, so loadLevel must already have run.
          bgObj.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>( "StageBG/" + tmx.getBgName() );

          for( int v = 0; v < bg.mHeight; ++v ) {
               for( int u = 0; u < bg.mWidth; ++u ) {
                    int chipNo = bg.get( u, v );
                    if( chipNo >= 0 ) {
                         Vector2 pos;
                         // Cell (u, v) goes to x = -9.5 + u and y = 5.5 - v, so row 0 is at the
                         // top and rows go down. For example, cell (3, 2) lands at (-6.5, 3.5).
                         pos.x = -9.5f + 1.0f * u;
                         pos.y = 5.5f - 1.0f * v;
                         GameObject go = Instantiate( mBgChips[chipNo] , pos , this.transform.rotation );
                         go.transform.localScale = new Vector3( 1.01f , 1.01f );
                         go.transform.SetParent( GameObject.Find("Level" ).transform );
                    }
               }
          }
          for( int v = 0; v < terrain.mHeight; ++v ) {
               for( int u = 0; u < terrain.mWidth; ++u ) {
                    int chipNo = terrain.get( u, v );
                    if( chipNo >= 0 ) {
                         Vector2 pos;
                         pos.x = -9.5f + 1.0f * u;
                         pos.y = 5.5f - 1.0f * v;
                         // Chips 0 to 15 are terrain and 16 and up are gimmicks. For example, chip
                         // 18 spawns mGimmickChips[2].
                         if( chipNo < 16 ) {
                              GameObject go = Instantiate( mTerrainChips[chipNo] , pos , this.transform.rotation );
                              go.transform.localScale = new Vector3( 1.01f , 1.01f );
                              go.transform.SetParent( GameObject.Find("Level" ).transform );
                         } else {
                              GameObject go = Instantiate( mGimmickChips[chipNo-16] , pos , this.transform.rotation );
                              go.transform.localScale = new Vector3( 1.01f , 1.01f );
                              go.transform.SetParent( GameObject.Find("Level" ).transform );
                         }
                    }
               }
          }
          for( int i = 0; i < charData.mNum; ++i ) {
               int type = charData.getType( i );
               Vector2 pos;
               // Character positions are divided by 32, y is negated, and each is offset. For
               // example, (320, 96) becomes (0, 2.625). These offsets differ from the tile grid's
               // -9.5 and 5.5.
               pos.x = charData.getPosX(i) / 32.0f - 10.0f;
               pos.y = -charData.getPosY(i) / 32.0f + 5.625f; // 微妙
               GameObject go = Instantiate( mCharChips[type] , pos , this.transform.rotation );
               go.transform.SetParent( GameObject.Find("Level" ).transform );
               EnemBase eb = go.GetComponent<EnemBase>();
               // Passes the wait value stored for this object in the level data to its EnemBase.
               eb.setWait( charData.getWait(i) );
          }
	}
}
