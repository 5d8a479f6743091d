/*
 * Parses a text description of levels into MapLevelData records, and defines the 76-by-76 grid and
 * the tile bit flags those records use. MapLevelReader.setup reads the lines as commands.
 * beginLevel resets the per-level state. The define, ent, fill, margin, floor, entity, entValue
 * and property commands build that state up. endLevel lays the text grids into flat arrays through
 * Map.getIndex and stores the level in levelDataDic under its name. Map's static helpers convert
 * between grid coordinates and flat indices and test tile flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MapLevelReader
{
	/// <summary>
	/// Side length in cells of one room, equal to Map.ROOM_WIDTH (25); MAP_ARR_SIZE is its square,
	/// 625.
	/// </summary>
	public const int MAP_SIZE = Map.ROOM_WIDTH;//一個房間的格數
	public const int MAP_ARR_SIZE = MAP_SIZE * MAP_SIZE;
	public const char ENT_CHAR_INIT = ' ';//沒有實體

	/// <summary>
	/// Parsed levels keyed by the beginLevel name; endLevel rejects a name that is already present.
	/// </summary>
	public Dictionary<string, MapLevelData> levelDataDic = new Dictionary<string, MapLevelData>();
	
	public void setup(string content)
	{
		// Empty content only logs an error, and parsing still goes on over whatever lines result.
		if (string.IsNullOrEmpty (content)) {
			Debug.LogError("讀不到MapLevel的content");
		}
		// Tabs become spaces so that TableReader splits every line on a single separator.
		content = content.Replace('\t',' ');
		List<TableReader.Line> lineList = TableReader.read(content, ' ');
		// The parse state below survives across loop iterations and is reset by beginLevel;
		// defineList holds defined characters that no grid has used yet.
		Dictionary<char, ushort> tileDic = new Dictionary<char, ushort>();
		Dictionary<char, string> entDic = null;
		List<char> defineList = new List<char>();
		string levelName = null;
		MapLevelData m = null;
		string[] floor = null;
		string[] entStr = null;
		string[] entValueStr = null;
		char fillChar = (char)0;
		string margin = null;
		for(int i=0; i<lineList.Count; i++)
		{
			// Each line fails on its own: the exception is logged with the level name and source
			// line, and parsing moves on to the next line.
			try{
				TableReader.Line line = lineList[i];
				string cmdStr = null;
				string valueStr = null;
				string[] args = null;
				if(line.strArr.Length == 1){
					cmdStr = line.strArr[0];
				}
				else if(line.strArr.Length >= 2){
					cmdStr = line.strArr[0];
					valueStr = line.strArr[1];
					args = TableReader.getArgs(line.strArr);
				}
				// entDic is a fresh dictionary for each level because it is handed to the
				// MapLevelData, while tileDic and defineList are only cleared.
				if(cmdStr == "beginLevel")
				{
					m = new MapLevelData();
					tileDic.Clear();	
					defineList.Clear();
					levelName = valueStr;
					entDic = new Dictionary<char, string>();
					floor = null;
					entStr = null;
					entValueStr = null;
					fillChar = (char)0;
					margin = null;
				}
				else if(cmdStr == "endLevel")
				{			
					// Every cell starts as the fill tile with no entity, so cells outside the
					// floor block keep the fill tile.
					ushort[] tileIndex = new ushort[Map.SIZE];
					char[] entIndex = new char[Map.SIZE];
					byte[] entValueIndex = new byte[Map.SIZE];
					ushort fillTile = getTile(tileDic, fillChar, levelName);
					for(int j=0; j<Map.SIZE; j++){
						tileIndex[j] = fillTile;
						entIndex[j] = ' ';
					}
					m.fillWallTile = fillTile;

					//-------------------------------------------設置牆壁地板　　
					int height = floor.Length;
					int width = floor[0].Trim().Length;
					int offsetX, offsetY;
					// With "center", the block sits in the middle of the 76-wide grid, rounded up:
					// a 25-wide floor gives ceil(51/2) = 26. Otherwise the endLevel line's own
					// first two arguments give the offset.
					if(margin == "center"){
						offsetX = Mathf.CeilToInt((Map.WIDTH-width)/2f);
						offsetY = Mathf.CeilToInt((Map.HEIGHT-height)/2f);
					}
					else{
						offsetX = int.Parse(args[0]);
						offsetY = int.Parse(args[1]);
					}
					m.zoneRect.x = offsetX;
					m.zoneRect.y = offsetY;
					m.zoneRect.width = width;
					m.zoneRect.height = height;
					// Rects are given relative to the floor block, so each is shifted by the same
					// offset. The keys are copied first because the dictionary can't be written to
					// while it is being enumerated.
					List<string> keyList = new List<string>();
					foreach(KeyValuePair<string, Rect>pair in m.rectDic){
						keyList.Add(pair.Key);
					}
					foreach(string key in keyList){
						Rect r = m.rectDic[key];
						r.x += offsetX;
						r.y += offsetY;
						m.rectDic[key] = r;
					}
					for(int y=0; y<height; y++){
						for(int x=0; x<width; x++){
							int newX = x + offsetX;
							int newY = y + offsetY;
							// Only indices at or past Map.SIZE raise an error here.
							int index = Map.getIndex(newX, newY);
							if(index >= Map.SIZE){
								throw new Exception("超出範圍");
							}
							int r = height-y-1;//文字是由上至下，但我們畫圖是畫左下角(OpenGL從左下角開始畫圖) 所以這邊要上下翻轉
							// With height 25, y = 0 reads floor[24], so the last text row becomes
							// the bottom grid row.
							char str = floor[r][x];
							defineList.Remove(str);//用過的定義要去除
							tileIndex[index] = getTile(tileDic, str, levelName);
						
							//-------------------------------------------設置實體
							if(entStr!=null){
								str = entStr[r][x];
								defineList.Remove(str);
								if(str == '_'){//為了讓displayer能對齊，在有些lv文件中我會用底線取代空格
									str = ' ';
								}
								// Any non-blank entity character must have been declared with ent
								// first.
								if(str != ' ' && !entDic.ContainsKey(str)){
									throw new Exception(string.Format("找不到定義{0}", str));
								}
								entIndex[index] = str;
							}
							
							//--------------------------------------------設置實體數值
							if(entValueStr!=null){
								str = entValueStr[r][x];
								if(str == '_'){
									str = ' ';
								}
								if(str != ' '){
									// Each cell holds one character, so entity values are single
									// digits from 0 to 9.
									entValueIndex[index] = (byte)int.Parse(str.ToString());
								}
							}
						}
					}
					m.tileIndex = tileIndex;
					m.entIndex = entIndex;
					m.entValueIndex = entValueIndex;
					m.entDic = entDic;
					m.name = levelName;

					// 255 marks a level that is absent from MapLevel.levelName; otherwise the
					// level gets its position there, and the last match wins.
					m.index = 255;
					for(int j=0; j<MapLevel.levelName.Length; j++){
						if(levelName == MapLevel.levelName[j]){
							m.index = (byte)j;
						}
					}

					if(levelDataDic.ContainsKey(levelName)){
						throw new Exception("重複的關卡名稱:"+levelName);
					}
					// The level is stored before unused definitions are checked, so a level with
					// leftover defines stays registered while the error is logged.
					levelDataDic.Add(levelName, m);
					if(defineList.Count >0)
					{
						string temp = string.Empty;;
						for(int j=0;j<defineList.Count;j++){
							temp += defineList[j];
							if(j < defineList.Count-1)
								temp += ", ";
						}
						throw new Exception(string.Format("有未使用的定義{0}", temp));
					}
				}
				else if(cmdStr == "define"){
					// define maps a grid character to a tile value; repeating a character throws
					// from Dictionary.Add.
					char str = char.Parse(args[0]);
					ushort tile = ushort.Parse(args[1]);
					tileDic.Add(str, tile);
					defineList.Add(str);
				}
				else if(cmdStr == "ent"){
					char str = char.Parse(args[0]);
					// An ent with no name maps the character to null but still makes it legal in
					// the entity grid.
					if(args.Length == 2){
						string entName = args[1];
						entDic.Add(str, entName);
					}
					else{
						entDic.Add(str, null);
					}
					defineList.Add(str);
				}
				else if(cmdStr == "fill"){
					fillChar = char.Parse(valueStr);
				}
				else if(cmdStr == "margin"){
					margin = valueStr;
				}
				else if(cmdStr == "floor"){
					// floor N takes the next N raw lines as grid rows and moves the loop past
					// them; entity and entValue do the same without the empty-row check.
					int num = int.Parse(valueStr);
					floor = new string[num];
					for(int j=0; j<num; j++){
						floor[j] = lineList[i+j+1].str;
						if(string.IsNullOrEmpty(floor[j])){
							throw new Exception(string.Format("Floor行數錯誤"));
						}
					}
					i += num;
				}
				else if(cmdStr == "entity"){
					int num = int.Parse(valueStr);
					entStr = new string[num];
					for(int j=0; j<num; j++){
						entStr[j] = lineList[i+j+1].str;
					}
					i += num;
				}
				else if(cmdStr == "entValue"){
					int num = int.Parse(valueStr);
					entValueStr = new string[num];
					for(int j=0; j<num; j++){
						entValueStr[j] = lineList[i+j+1].str;
					}
					i += num;
				}
				else if(cmdStr == "guideStr"){
					// guideTime stays parallel to guideStr, and -1 is stored when no time follows.
					if(args.Length == 1){
						m.guideStr.Add(args[0]);
						m.guideTime.Add(-1);
					}
					else{
						m.guideStr.Add(args[0]);
						m.guideTime.Add(float.Parse(args[1]));
					}
				}
				else if(cmdStr == "wallTexture"){
					m.wallTexture = int.Parse(valueStr);
				}
				else if(cmdStr == "drama"){
					string v = valueStr.ToUpper();
					// Drama names map to 0 through 3 and match case-insensitively after ToUpper;
					// the default when the command is absent is 1.
					if(v == "DRAMA_NONE"){
						m.drama = 0;
					}
					else if(v == "DRAMA_NORMAL"){
						m.drama = 1;
					}
					else if(v == "DRAMA_GODDESS"){
						m.drama = 2;
					}
					else if(v == "DRAMA_BOSS"){
						m.drama = 3;
					}
					else{
						throw new Exception(string.Format("{0}字串不符", v));
					}
				}
				else if(cmdStr == "teleportType"){
					// Enum names here parse case-insensitively, as they do for rankType and
					// revivalPos.
					m.teleportType = (TeleportType)Enum.Parse(typeof(TeleportType), valueStr, true);
				}
				else if(cmdStr == "rankType"){
					m.rankType = (RankType)Enum.Parse(typeof(RankType), valueStr, true);
				}
				else if(cmdStr == "bossName"){
					m.bossName = valueStr;
				}
				else if(cmdStr == "trimObj"){
					m.trimObj = valueStr;
				}
				else if(cmdStr == "rect"){
					string key = args[0];
					Rect r = new Rect();
					r.x = int.Parse(args[1]);
					r.y = int.Parse(args[2]);
					r.width = int.Parse(args[3]);
					r.height = int.Parse(args[4]);
					m.rectDic.Add(key, r);
				}
				else if(cmdStr == "autoCreateMonster"){
					m.autoCreateMonster = bool.Parse(valueStr);
				}
				else if(cmdStr == "autoCreateBox"){
					m.autoCreateBox = bool.Parse(valueStr);
				}
				else if(cmdStr == "storeName"){
					m.storeName = valueStr;
				}
				else if(cmdStr == "revivalPos"){
					m.revivalPos = (RevivalPos)Enum.Parse(typeof(RevivalPos), valueStr, true);
				}
			}
			catch(Exception e){
				Debug.LogError(string.Format("讀取關卡{0}在第{1}行發生錯誤：{2}\n{3}", levelName, lineList[i].lineNum, lineList[i].str, e));
			}
		}
	}
	
	/// <summary>
	/// If not found in dic, try to parse. 
	/// </summary>
	private ushort getTile(Dictionary<char, ushort> dic, char str, string levelName)
	{
		// The lookup tries an explicit define first, then reads the character as a number, so '0'
		// to '9' work without a define. Anything else logs an error and gives 0, which is
		// TILE_INIT.
		ushort ret;
		if(dic.TryGetValue(str, out ret)){
			return ret;
		}
		if(ushort.TryParse(str.ToString(), out ret)){
			return ret;
		}
		Debug.LogError(string.Format("關卡{0}的代號{1}未定義", levelName, str));
		return 0;
	}
}

public class MapLevelData{
	public byte index;//因為為了加速 ushort[] tileIndex; char[] entIndex; byte[] entValueIndex; 所以做一個特別的index方便在工具中使用。
	public string name;
	public ushort[] tileIndex;
	public char[] entIndex;
	public byte[] entValueIndex;
	public Dictionary<char, string> entDic;
	public int wallTexture;
	public ushort fillWallTile;//沒有設的格子是用這格子補
	public List<string> guideStr = new List<string>();
	public List<float> guideTime = new List<float>();//每個描述這邊來製定停留的時間
	public int drama = 1;
	public TeleportType teleportType;
	public RankType rankType = RankType.killScore;
	public string bossName;//這關是否有boss要出現
	public string trimObj;
	public Dictionary<string, Rect> rectDic = new Dictionary<string, Rect>();
	public bool autoCreateMonster = true;
	public bool autoCreateBox = true;
	public string storeName;
	public Rect zoneRect;
	public RevivalPos revivalPos = RevivalPos.random;

	/// <summary>
	/// A missing name returns an empty Rect; throwError only decides whether an error is logged,
	/// and nothing is thrown.
	/// </summary>
	public Rect getRect(string name, bool throwError=true){
		Rect ret;
		if(rectDic.TryGetValue(name, out ret)){
			return ret;
		}
		else if(throwError){
			Debug.LogError(string.Format("{0}找不到rect:{1}", this.name, name));
		}
		return new Rect();
	}
}

public class Map {
	public const int WIDTH = 76;
	public const int HEIGHT = 76;
	public const int ROOM_NUM_X = 3;
	public const int ROOM_NUM_Y = 3;
	public const int ROOM_WIDTH = 25;
	public const int ROOM_HEIGHT = 25;
	/// <summary>
	/// Tile values are bit flags combined in one ushort; MASK_MAP_TILE_UNSTEALTH at 256 sits above
	/// all of them.
	/// </summary>
	public const ushort WALL 	= 1;
	public const ushort LAVA 	= 2;
	public const ushort ICE 	= 4;
	public const ushort GRASS 	= 8;
	public const ushort ROCK 	= 16;
	public const ushort WOOD 	= 32;
	public const ushort TILE 	= 64;
	/// <summary>
	/// 76 × 76 cells, the length of each per-cell array in MapLevelData.
	/// </summary>
	public const int SIZE = 5776;
	public const int ARR_SIZE = SIZE;
	public const int X_SIZE = WIDTH;
	public const int Z_SIZE = HEIGHT;
	public const ushort TILE_INIT = 0;//沒有地板(熔岩)
	public const ushort MASK_MAP_TILE_UNSTEALTH = 256;//不能在牆中隱身的格子
	/// <summary>
	/// Evaluates to (38, 38).
	/// </summary>
	public static readonly Vector2 CENTER = new Vector2(((float)WIDTH)/2, ((float)HEIGHT/2));
	public static Rect RECT = new Rect(0, 0, WIDTH, HEIGHT);

	/// <summary>
	/// Cells are stored row by row: getIndex(1, 2) = 1 + 2*76 = 153, and getPos(153) gives back (1,
	/// 2).
	/// </summary>
	public static int getIndex (int x, int y){
		return x + y*WIDTH;
	}
	
	public static Vector2 getPos (int index){
		return new Vector2(){
			x = index%WIDTH, 
			y = Mathf.Floor((float)index/WIDTH)
		};
	}

	public static bool isLava(ushort tile){
		// True only when no bit other than LAVA is set, so both 0 (TILE_INIT) and 2 count as lava.
		return (tile & ~LAVA) == 0;
	}

	public static bool isWall(ushort tile){
		return (tile & WALL) > 0;
	}

	public static ushort getTopFloor(ushort tile){
		// The priority is WOOD, then ROCK, GRASS and ICE: a tile of 48 (ROCK|WOOD) returns WOOD,
		// and a tile with only WALL, LAVA or TILE bits gives 0.
		if((tile & WOOD) > 0){
			return WOOD;
		}
		if((tile & ROCK) > 0){
			return ROCK;
		}
		if((tile & GRASS) > 0){
			return GRASS;
		}
		if((tile & ICE) > 0){
			return ICE;
		}
		return 0;
	}
}
