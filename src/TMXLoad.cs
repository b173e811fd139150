/*
 * Reads a Tiled .tmx level from Resources as XML into background and terrain tile grids, a list of
 * placed characters, up to four dialog entries, a background name and a bullet trajectory flag,
 * all read back through the getters. loadLevel first resets every field, then for each map element
 * reads map properties, then tileset firstgids, then layers and object groups. The firstgids are
 * read in a separate pass before the layers because layer decoding subtracts them. Tile ids end up
 * zero-based per tileset, with -1 for empty cells, and the result is written to the log at the
 * end.
 */
using System;
using System.Xml;
using UnityEngine;
using ELDETEC;

public class TMXLoad : MonoBehaviour
{
	/// <summary>
	/// Row-major grid of tile ids. get returns -1 and set does nothing for coordinates outside the
	/// grid; -1 is also the empty-tile value, so the two cases look the same.
	/// </summary>
	public class LayerData
	{
		public int mWidth;
		public int mHeight;
		private int[] mVals_;

		public void create( int width, int height )
		{
			mWidth = width;
			mHeight = height;
			mVals_ = new int[ width * height ];
		}

		public int get( int x, int y )
		{
			if( x < 0 || x >= mWidth )
			{
				return -1;
			}
			if( y < 0 || y >= mHeight )
			{
				return -1;
			}
			// With width 10, cell (3, 2) is at 10 * 2 + 3 = 23. Before create, width is 0, so
			// every get returns -1.
			return mVals_[ mWidth * y + x ];
		}

		public void set( int x, int y, int val )
		{
			if( x < 0 || x >= mWidth )
			{
				return;
			}
			if( y < 0 || y >= mHeight )
			{
				return;
			}
			mVals_[ mWidth * y + x ] = val;
		}

		/// <summary>
		/// Logs the grid top row first, every value followed by a comma.
		/// </summary>
		public void dump()
		{
			Debug.Log( "[LayerData] ( w, h ) = ( " + mWidth + ", " + mHeight + " )" );

			String str = String.Empty;
			for( int i = 0; i < mHeight; ++i )
			{
				for( int j = 0; j < mWidth; ++j )
				{
					str += this.get( j, i) + ", ";
				}
				str += "\n";
			}
			Debug.Log( str );
		}
	}

	/// <summary>
	/// Placed characters held in parallel arrays of type, position and wait. Reads out of range
	/// return -1, or 0 for wait, and set ignores them.
	/// </summary>
	public class ObjectData
	{
		public int mNum;
		private int[] mType_;
		private int[] mPosX_;
		private int[] mPosY_;
		private float[] mWait_;

		public void create( int num )
		{
			mNum = num;
			mType_ = new int[ num ];
			mPosX_ = new int[ num ];
			mPosY_ = new int[ num ];
			mWait_ = new float[ num ];
		}

		public int getType( int index )
		{
			if( index < 0 || index >= mNum )
			{
				return -1;
			}
			return mType_[ index ];
		}

		public int getPosX( int index )
		{
			if( index < 0 || index >= mNum )
			{
				return -1;
			}
			return mPosX_[ index ];
		}

		public int getPosY( int index )
		{
			if( index < 0 || index >= mNum )
			{
				return -1;
			}
			return mPosY_[ index ];
		}

		public float getWait( int index )
		{
			if( index < 0 || index >= mNum )
			{
				return 0.0f;
			}
			return mWait_[ index ];
		}

		public void set( int index, int type, int posX, int posY, float wait )
		{
			if( index < 0 || index >= mNum )
			{
				return;
			}
			mType_[ index ] = type;
			mPosX_[ index ] = posX;
			mPosY_[ index ] = posY;
			mWait_[ index ] = wait;
		}

		public void dump()
		{
			Debug.Log( "[ObjectData] num = " + mNum );

			for( int i = 0; i < mNum; ++i )
			{
				Debug.Log( string.Empty + this.getType( i ) + ", " + this.getPosX( i ) + ", " + this.getPosY( i ) + ", " + this.getWait( i ) );
			}
		}
	}

	/// <summary>
	/// Defaults to StageBgFar_00 in loadLevel unless the map has a BgName property.
	/// </summary>
	private string mBgName_;
	private LayerData mBgData_;      // 背景
	private LayerData mTerrainData_; // 地形
	private ObjectData mCharData_;   // キャラ
	private DialogData mDialogData_; // ダイアログ
	private bool mIsBulletTrajectoryVisible_;

	/// <summary>
	/// Four fixed slots. The setters and getters do no range check, so an index outside 0 to 3
	/// throws IndexOutOfRangeException; isExistData alone checks the range.
	/// </summary>
	public class DialogData
	{
		public static readonly int cDialogMax = 4;
		private string[] mImgName_ = new string[ cDialogMax ];
		private string[] mExpText_ = new string[ cDialogMax ];
		private string[] mBtnText_ = new string[ cDialogMax ];

		public void setImgName( int index, string name )
		{
			mImgName_[ index ] = name;
		}
	
		public void setExpText( int index, string text )
		{
			mExpText_[ index ] = text;
		}

		public void setBtnText( int index, string text )
		{
			mBtnText_[ index ] = text;
		}
	
		public string getImgName( int index )
		{
			return mImgName_[ index ];
		}

		public string getExpText( int index )
		{
			return mExpText_[ index ];
		}

		public string getBtnText( int index )
		{
			return mBtnText_[ index ];
		}

		/// <summary>
		/// A slot counts as present only if its image name is set; text with no image does not
		/// count.
		/// </summary>
		public bool isExistData( int index )
		{
			if( 0 <= index && index < cDialogMax &&
				this.getImgName( index ) != null && this.getImgName( index ) != string.Empty )
			{
				return true;
			}
			return false;
		}
	}

	// Start is called before the first frame update
	void Start()
	{
	}

	public void loadLevel( int level )
	{
		Debug.Log( "LoadLevel( " + level + " )" );

		// Two-digit padding: 7 becomes test07, 12 stays test12 and 123 gives test123.
		string levelName = "test" + level.ToString( "00" );
		this.loadLevel( levelName );
	}

	public void loadLevel( string levelName )
	{
		//  xml 読み込み

		Debug.Log( "LoadLevel( " + levelName + ".tmx )" );

		// 初期化
		mBgName_ = "StageBgFar_00";
		mIsBulletTrajectoryVisible_ = false;
		mBgData_ = new LayerData();
		mTerrainData_ = new LayerData();
		mCharData_ = new ObjectData();
		mDialogData_ = new DialogData();

		int bgFirstGid = 0;      // 背景のfirstgid(BG1枚分)
		int terrainFirstGid = 0; // 地形のfirstgid
		int charFirstGid = 0;    // キャラのfirstgid

		// Text Read.
		TextAsset ta = Resources.Load( "Levels/" + levelName + ".tmx" ) as TextAsset;
		XmlDocument xml = new XmlDocument();
		// With no resolver, external DTDs or entities in the file are not fetched.
		xml.XmlResolver = null;
		// If the resource is missing, ta is null and this line throws.
		xml.LoadXml( ta.text );

		XmlNodeList mapList = xml.GetElementsByTagName( "map" );

		foreach( XmlNode map in mapList )
		{
			foreach( XmlNode node in map.ChildNodes )
			{
				if( node.Name == "properties" )
				{
					// Map自体のプロパティ
					foreach( XmlNode propNode in node.ChildNodes )
					{
						if( propNode.Name == "property" )
						{
							string propName = propNode.Attributes[ "name" ].Value;
							
							if( propName.Contains( "DialogImg" ) )
							{
								// Only the last character is the slot: DialogImg2 gives '2' - '0'
								// = 2. A name ending in a non-digit, such as DialogImgA, gives 17
								// and the setter throws.
								char strIndex = propName.ToCharArray()[ propName.Length - 1 ]; // DialogImgXの数字
								int index = strIndex - '0'; // 数値化
								mDialogData_.setImgName( index, propNode.Attributes[ "value" ].Value );

								Debug.Log( "DialogImg" + index + " = " + propNode.Attributes[ "value" ].Value );
							}
							else if( propName.Contains( "DialogExpText" ) )
							{
								char strIndex = propName.ToCharArray()[ propName.Length - 1 ]; // DialogImgXの数字
								int index = strIndex - '0'; // 数値化
								mDialogData_.setExpText( index, propNode.Attributes[ "value" ].Value );

								Debug.Log( "DialogExpText" + index + " = " + propNode.Attributes[ "value" ].Value );
							}
							else if( propName.Contains( "DialogBtnText" ) )
							{
								char strIndex = propName.ToCharArray()[ propName.Length - 1 ]; // DialogImgXの数字
								int index = strIndex - '0'; // 数値化
								mDialogData_.setBtnText( index, propNode.Attributes[ "value" ].Value );

								Debug.Log( "DialogBtnText0" + index + " = " + propNode.Attributes[ "value" ].Value );
							}
							else if( propName.Equals( "BulletTrajectory" ) )
							{
								// 飛び道具の弾道の可視化
								mIsBulletTrajectoryVisible_ = ( propNode.Attributes[ "value" ].Value == "true" );
							}
							else if( propName.Equals( "BgName" ) )
							{
								// 背景の画像の名前
								mBgName_ = propNode.Attributes[ "value" ].Value;
								Debug.Log( "BgName : " + mBgName_ );
							}
						}
					}
				}
			}

			// 各レイヤの処理
			XmlNodeList childNodeList = map.ChildNodes;
			foreach( XmlNode node in childNodeList )
			{
				if( node.Name == "tileset" )
				{
					if( node.Attributes[ "name" ].Value == "BG" )
					{
						terrainFirstGid = int.Parse( node.Attributes[ "firstgid" ].Value ); // 数字に変換
						// Example: BG firstgid 1 gives terrain base 1 and background base 33, so
						// background gid 40 becomes tile 7.
						bgFirstGid = terrainFirstGid + 32; // BG1枚 =(全MapTip) 8 * 4 = 32 
					}
					else if( node.Attributes[ "name" ].Value == "Character" )
					{
						charFirstGid = int.Parse( node.Attributes[ "firstgid" ].Value );
					}
				}
			}
			foreach( XmlNode node in childNodeList )
			{
				if( node.Name == "layer" )
				{
					Debug.Log( "layer name = " + node.Attributes[ "name" ].Value );

					LayerData data = null;
					int firstGid = 0;
					// Layers with other names are skipped.
					if( node.Attributes[ "name" ].Value == "背景" )
					{
						data = mBgData_;
						firstGid = bgFirstGid;
					}
					else if( node.Attributes[ "name" ].Value == "地形" )
					{
						data = mTerrainData_;
						firstGid = terrainFirstGid;
					}
					
					if( data != null )
					{
						XmlAttributeCollection xAttribs = node.Attributes ;
						int w = int.Parse( xAttribs.GetNamedItem( "width" ).Value );
						int h = int.Parse( xAttribs.GetNamedItem( "height" ).Value );
						data.create( w, h );

						// The first child of the layer is read as the data element, and its first
						// child as the CSV text.
						XmlNode dataNode = node.FirstChild;
						XmlNode dataNodeCData = dataNode.FirstChild;
						string dataStr = dataNodeCData.Value;
						int y = 0;
						Debug.Log( dataStr );
						foreach( string line in dataStr.Split( new Char[] {'\n'} ) )
						{
							// Parsing depends on order: each row's fields fill x from 0, and a
							// field that fails to parse, such as the empty one after a trailing
							// comma, is skipped without moving x. Tiles past the width are dropped
							// by set.
							if( line.Length > 1 ) // 空行をスキップ(\n\nがあるので)
							{
								int x = 0;
								foreach( string groundStr in line.Split( new Char[] {','} ) )
								{
									int ground = 0;
									if( int.TryParse( groundStr, out ground ) )
									{
										// With firstGid 33, gid 35 becomes 2, while gid 0 and
										// terrain gids below 33 become -1.
										ground -= firstGid;
										if( ground < 0 )
										{
											ground = -1; // 透明マス
										}
										data.set( x, y, ground ); x++;
									}

								}
								y++;
							}
						}
					}
				}
				else if( node.Name == "objectgroup" )
				{
					XmlNodeList nodeList = node.SelectNodes( "object" );
					// Only the object children are counted and read; the group's own properties are
					// not. A second object group replaces the first.
					mCharData_.create( nodeList.Count );
					int i = 0;
					foreach( XmlNode obj in nodeList )
					{
						// x and y are parsed as integers, so a fractional coordinate such as 12.5
						// makes int.Parse throw.
						int type = int.Parse( obj.Attributes[ "gid" ].Value ) - charFirstGid;
						int x = int.Parse( obj.Attributes[ "x" ].Value );
						int y = int.Parse( obj.Attributes[ "y" ].Value );

						float wait = 0.0f;
						foreach( XmlNode objNode in obj.ChildNodes )
						{
							if( objNode.Name == "properties" )
							{
								foreach( XmlNode prpNode in objNode.ChildNodes )
								{
									if( prpNode.Name == "property" && prpNode.Attributes[ "name" ].Value == "Wait" )
									{
										// InvariantCulture makes 0.5 parse the same under any
										// device locale.
										wait = float.Parse( prpNode.Attributes[ "value" ].Value, System.Globalization.CultureInfo.InvariantCulture );
									}
								}
							}
						}

						mCharData_.set( i, type, x, y, wait );
						++i;
					}
				}


			}


		}

		mBgData_.dump();
		mTerrainData_.dump();
		mCharData_.dump();
	}

	/// <summary>
	/// These return what the latest loadLevel built; before any load they return null.
	/// </summary>
	public string getBgName()
	{
		return mBgName_;
	}
	public LayerData getBgData()
	{
		return mBgData_;
	}
	public LayerData getTerrainData()
	{
		return mTerrainData_;
	}
	public ObjectData getCharData()
	{
		return mCharData_;
	}
	public DialogData getDialogData()
	{
		return mDialogData_;
	}
	public bool isBulletTrajectoryVisible()
	{
		return mIsBulletTrajectoryVisible_;
	}
}
