/// <summary>
/// Holds game-wide settings as static fields: the sales platform, debug and feature switches, HTML
/// colour codes, the mosaic replacement letter, two story ids used for ending 5, and external page
/// addresses. URL_STORE_PAGE returns the store page that matches platform. For any platform value
/// outside the two enum cases it falls back to the DLsite page. The fields are public and writable
/// rather than constants, so any code can change them at run time. The platform starts as DLsite.
/// </summary>
static public class Define {
	public enum PLATFORM{
		Steam,
		DLsite
	}
	static public PLATFORM platform = PLATFORM.DLsite;

	static public bool DEBUG_MODE = false;
	static public bool SHOW_DEBUG_GUI = false;
	static public bool DEBUG_STORY_PLAY_ANY_TIMES_FLAG = false;
	static public bool SHOW_DEBUG_TITLE_SPECIAL_GUI = false;
	static public bool ENABLE_ALL_LOG = false;
	static public bool IS_BGM_MUTE = false;

	static public bool IS_HIDE_WORD_COUNT = false;
	static public bool IS_DISABLE_DROP_COIN = false;
	static public bool IS_DISABLE_HEAD_SHOT = false;

	static public string IMGUR_CLIENT_ID = "YOUR_IMGUR_CLIENT_ID";
	static public string COLOR_WHITE = "#EEEEEE";
	static public string COLOR_BLACK = "#1D1D1D";
	static public string COLOR_NORMAL_HIT_RED = "#FF5454";
	static public string COLOR_HEAD_SHOT = "#FFC746";
	static public string COLOR_DOUBLE_SHOT = "#FF45DD";
	static public string COLOR_HINT = "#FFAAAA"; //ヒント表示色(明るい赤)
	/// <summary>
	/// Stands in for the middle letter of a word shown masked.
	/// </summary>
	static public string MOSAIC_REPLACE_LETTER = "●"; //仕様上置き替えるの使えないので干渉しないとおもわれるものにしておく

	static public int ENDING_5_LAST_BATTLE_CLEAR_STORY_ID = 1016;
	static public int ENDING_5_LAST_BATTLE_NOT_CLEAR_STORY_ID = 1017;

	static public string URL_TWITTER = "https://twitter.com/ExampleCreator";
	static public string URL_STORE_PAGE_STEAM = "https://store.steampowered.com/app/000000/";
	static public string URL_STORE_PAGE_DLSITE = "https://www.dlsite.com/home/work/=/product_id/RJ00000000.html";
	static public string URL_GAME_INFO = "https://gameinfo.example/";

	static public string URL_STORE_PAGE{
		get{
			switch(platform){
				case PLATFORM.Steam:
					return Define.URL_STORE_PAGE_STEAM;
				case PLATFORM.DLsite:
					return Define.URL_STORE_PAGE_DLSITE;
			}
			return Define.URL_STORE_PAGE_DLSITE;
		}
	}
}
