/*
 * Resizes the river area to the land's section count and lays river floor tiles on both sides as
 * the land grows. A static Instance is set in Awake so LSSectionManager can call AddFloor after
 * each extension, and Start calls AddFloor once per side. Each AddFloor first rescales and
 * recentres the fish zone, fishing trigger and wave zone from LSSectionManager's counts. It then
 * creates only the tiles still missing on one side and adds their number to that side's running
 * count.
 */
using UnityEngine;

public class RiverSizeManager : MonoBehaviour {

	const float TRIGGER_Y_POSITION = -690f;
	const float TRIGGER_Z_POSITION = -150f;
	const float TRIGGER_Y_SIZE = 320f;
	const float TRIGGER_Z_SIZE = 70f;
	const int NO_ENTRY_AREA_ALL_SECTION = 12;
	const float FLOOR_X_SIZE = 190f;
	const float FLOOR_Y_SIZE = 300f;
	const float FLOOR_Z_SIZE = 1f;
	const float FLOOR_X_INTERVAL = 380f;
	const float FISH_ZONE_X_PER_TILE = 60f;
	const float FISH_ZONE_Y = 768f;
	const float FISH_ZONE_Z = 300f;
	const float FISH_ZONE_CENTER_Y = -465f;
	const float FISH_ZONE_CENTER_Z = 0f;
	const float FISH_ZONE_X_MATGINE = 700f;
	const float WAVE_Y_POSITION = -350f;
	const float WAVE_Z_POSITION = -85f;

    public GameObject riverFloorLayer;  // 川用小屋のレイヤー
    public GameObject riverFloorPrefab;
    public GameObject fishZone;
    public GameObject fishingTrigger;
    public GameObject waveZone;

    // 現在生成されているタイル数(片側)
    private int currentShowdTileNumLeft;

    /// <summary>
    /// 現在生成されているタイル数(右)
    /// </summary>
    private int currentShowdTileNumRight;
	
	/// <summary>
	/// Holds the most recently awakened instance.
	/// </summary>
	static RiverSizeManager instance;
	public static RiverSizeManager Instance {
		get { return instance; }
		private set { instance = value; }
	}

	void Awake() {
		Instance = this;
	}

    void Start()
    {
        AddFloor(SectionListDirection.LEFT);
        AddFloor(SectionListDirection.RIGHT);
    }
	
	/// <summary>
	///  川の広さを調整する（魚がいるエリアや、川に入れないようにするBOXの大きさ）
	/// </summary>
    void SetRiverSize()
	{

		// 魚がいるエリアの大きさをセット
		float xSize = LSSectionManager.Instance.AllSectionNumber * FISH_ZONE_X_PER_TILE;
        // xPos is the midpoint between the left and right edges: 3 left and 5 right sections give
        // -570 + 8 * 190 / 2 = 190.
        float xPos = -(LSSectionManager.Instance.LeftSectionCount * FLOOR_X_SIZE)+(LSSectionManager.Instance.AllSectionNumber * FLOOR_X_SIZE/2);
        // The fish zone is FISH_ZONE_X_PER_TILE wide per section, e.g. 480 for 8 sections.
        fishZone.transform.localScale = new Vector3(xSize, FISH_ZONE_Y, FISH_ZONE_Z);
		fishZone.transform.localPosition = new Vector3(xPos, FISH_ZONE_CENTER_Y, FISH_ZONE_CENTER_Z);

        // 川に入れないようにするBOXの大きさ
        fishingTrigger.transform.localPosition = new Vector3(xPos, TRIGGER_Y_POSITION, TRIGGER_Z_POSITION);
        int totalNum = LSSectionManager.Instance.AllSectionNumber;
		// The trigger and wave zone span the full land width, e.g. 8 sections give 1520.
		xSize = totalNum * FLOOR_X_SIZE;
        fishingTrigger.transform.localScale = new Vector3(xSize, TRIGGER_Y_SIZE, TRIGGER_Z_SIZE);
		waveZone.transform.localScale = new Vector3(xSize, TRIGGER_Y_SIZE, TRIGGER_Z_SIZE);

		// 川に入れないようにするBOXの位置
		waveZone.transform.localPosition = new Vector3(xPos, WAVE_Y_POSITION, WAVE_Z_POSITION);
	}

    // 川にタイルをつける
    public void AddFloor(SectionListDirection direction)
    {
		// Resizing comes first, so the zones follow the counts even on calls that add no tile.
		this.SetRiverSize();
		
        // kakeru is the X sign for the side and nowZka the tiles already built there. For any
        // other direction CalculateTile gives 0, so no tiles are made.
        int kakeru = 1;
        int nowZka = 0;
        switch (direction)
        {
            case SectionListDirection.LEFT:
                kakeru = -1;
                nowZka = this.currentShowdTileNumLeft;
                break;

            case SectionListDirection.RIGHT:
                kakeru = 1;
                nowZka = this.currentShowdTileNumRight;
                break;
        }
        // siturasu is how many tiles are still missing; zero or less creates nothing, and the
        // running counts only grow.
        int siturasu = CalculateTile(direction) - nowZka;
        // New tiles continue after those already built, FLOOR_X_INTERVAL apart. E.g. on the left
        // with 2 built, they go at -(2 * 380 + 190) = -950, then -1330.
        float a = kakeru * (nowZka * FLOOR_X_INTERVAL + FLOOR_X_SIZE);
        for (int i = 0; i < siturasu; i++)
        {
	        GameObject floorObj = (GameObject)Instantiate( riverFloorPrefab ) as GameObject;
	        floorObj.transform.parent = riverFloorLayer.transform;
	        floorObj.transform.localScale = new Vector3( FLOOR_X_SIZE, FLOOR_Y_SIZE, FLOOR_Z_SIZE );
	        floorObj.transform.localPosition = new Vector3( kakeru * (i * FLOOR_X_INTERVAL ) + a , -100f, 0f );
        }

        switch (direction)
        {
            case SectionListDirection.LEFT:
                if (siturasu > 0)
                    this.currentShowdTileNumLeft += siturasu;
                break;

            case SectionListDirection.RIGHT:
                if (siturasu > 0)
                    this.currentShowdTileNumRight += siturasu;
                break;
        }
    }

    /// <summary>
    /// 現在表示すべきタイルが何枚か計算する(追加用_片側)
    ///   </summary>
    /// <returns></returns>
    private int CalculateTile(SectionListDirection direction)
    {
        // The tiles needed on one side are the count from that side's sections plus two.
        switch (direction)
        {
            case SectionListDirection.LEFT:
                return this.CalculateTile(
                    LSSectionManager.Instance.LeftSectionCount) + 2;

            case SectionListDirection.RIGHT:
                return this.CalculateTile(
                    LSSectionManager.Instance.RightSectionCount) + 2;

            default:
                return 0;
        }
    }

    /// <summary>
    /// 現在表示すべきタイルが何枚か計算する
    /// 拡張区画が追加されるたびに再計算を行える
    /// </summary>
    /// <returns></returns>
    private int CalculateTile(int sectionCount)
    {
		// Half the sections rounded down plus one, with one more for odd counts: 5 sections give 4
		// and 4 sections give 3, so 5 right sections need 6 tiles in total.
		if (this.IsNumberOdd(sectionCount))
			return sectionCount / 2 + 2;
		return sectionCount / 2 + 1;
    }

    /// <summary>
    /// 数字が奇数か判定
    /// </summary>
    /// <param name="number">判定する数</param>
    /// <returns>true/false</returns>
    private bool IsNumberOdd(int number)
    {
        // The remainder is 1 only for positive odd numbers; in C# a negative odd number gives -1
        // and counts as even here.
        int hex = number % 2;
        if (hex == 1) {
            return true;
        } else {
            return false;
        }
    }
}
