/*
 * Runs one stage of a step-by-step runner: it chains level objects into a track of tiles, checks
 * each button press against whether the tile ahead needs a move or a turn, drains and refills an
 * action gauge, shows bonus letters and friend markers on chosen steps, and saves results when the
 * player dies. AddLevelByRandom fills three parallel lists (Tiles, KeyIsTurn, TileDirection) with
 * one entry per tile, and the step counter indexes all three. The player stands on Tiles[step -
 * 1], while correctKey holds KeyIsTurn[step], the key for the tile ahead. Awake draws the bonus
 * letter steps that AddLevelByRandom later matches against tile indices, and SetPlate has to run
 * before initStage hands the plates to the tiles. initStage leaves the state at READY until
 * OnPlayButton switches to PLAY and starts the gauge timer; the move, turn, left and right
 * handlers act only in PLAY, and OnPlayerDie moves the state to FINISH.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

using DG.Tweening;

public class mStage : MonoBehaviour
{
    private AudioSource AudioPlayer;
	public GameObject		PopupManager;
	public Text				LogText;
	public Text				StepText;
	public Text[]			BestRecordTexts;
	public Text[]			CurGoldTexts;
	public Text[]			TotalGoldTexts;
    public GameObject       Player;
    public GameObject       FlagBest;
	
    private const float		LevelSizeWidth = 128;
    private const float		LevelSizeHeight = 224;

    public List<cLevelDesign> LevelDesign;
    public List<cLevelSources> LevelPrefabs;
    private GameObject BasicPlate, TurnPlate;

    /// <summary>
    /// World-unit width of one tile column; AddLevelByRandom uses it to offset a new level from the
    /// previous level's last tile.
    /// </summary>
    private const float		colSize = 32f;

    /// <summary>
    /// Number of levels initStage builds before play; levels added beyond initLevelCount + 1 also
    /// bump removeLevelCount.
    /// </summary>
    private int             initLevelCount = 3;
    private List<GameObject> Levels;
    /// <summary>
    /// Indices of the last two levels drawn, excluded from the next draw within the chosen source;
    /// level objects are reused in place, so picking one again would move it. Both start at 0, so
    /// the first draw skips index 0.
    /// </summary>
    private int             LastPlacedLevelIndex;
    private int             BeforeLastPlacedLevelIndex;

    /// <summary>
    /// Facing after the last turn; TurnPlayer flips it and sets yaw 270 when true, 0 when false.
    /// </summary>
    private bool            isLeft = true;
    /// <summary>
    /// Tiles, KeyIsTurn and TileDirection are parallel: AddLevelByRandom appends one entry to each
    /// per tile, so index i in every list describes the same tile.
    /// </summary>
    private List<GameObject> Tiles;
    private List<bool> KeyIsTurn;
    private List<bool> TileDirection;
    /// <summary>
    /// One entry per letter not yet collected, holding the 0-based tile index where that letter
    /// appears; rebuilt by SetBonusCondition.
    /// </summary>
    private List<BonusItem>  BonusGenData;
    /// <summary>
    /// Static, so it is shared by every mStage instance and readable without a reference.
    /// </summary>
    public static GameStates GameState = GameStates.IDLE;
    
    private int             Gold;
	private int				step;
	private int				removeLevelCount;
	/// <summary>
	/// True when the tile ahead of the player (Tiles[step]) is a turn tile; SetStep loads it and
	/// MovePlayer/TurnPlayer check it.
	/// </summary>
	private bool			correctKey;

    public Slider           ActionGauge;
    public Text             RecordText;
    public Text             BestRecordText;
    public RectTransform    NewAttendanceCharacterPopup;
    public RectTransform    DailyRewardPopup;

    public Transform       ShopController;
    public GameObject[]     BonusObject;
    public GameObject       BonusInPlayObj;

    /// <summary>
    /// Share of the full gauge restored per correct step: 30 gives 5000 * 30 * 0.01 = 1500 units.
    /// </summary>
    public int              OnStepRecoveryPercent = 30;
    private const int           maxActionGaugeTime = 5000;
    private int             gaugeCount = maxActionGaugeTime;
    /// <summary>
    /// Gauge drain per second; SetStep raises it by 8 for each step below 1000.
    /// </summary>
    private float           ActionGaugeReduceValue = 1500;

    private bool            isNewBest;
    private bool            isInitPlayerRotation;
    private bool            isGetBonus;
    private bool            IS_AUTO_PLAY;

    /// <summary>
    /// Left/right presses counted since a letter was last taken; stored through PlayData and used
    /// by SetBonusCondition to pull the next letter earlier.
    /// </summary>
    public int BONUS_PASSED_LAST_GETTING_POSITION;
    /// <summary>
    /// Steps that already hold a friend marker, so InitFriends places at most one marker per step.
    /// </summary>
    private List<int> GeneratedFriendStep;

    private const int
        kAlphabet_NONE = -1,
        kAlphabet_B = 0,
        kAlphabet_O = 1,
        kAlphabet_N = 2,
        kAlphabet_U = 3,
        kAlphabet_S = 4
    ;        

    /// <summary>
    /// Background kinds; GetLevelsSourceByType picks the level group whose BackgroundType matches.
    /// </summary>
    public enum BgType
    {
        SEA,
        SAND,
        GRASS,
        JUNGLE,
        ROCK,
        CAVE,
        MAGMA
    }

    /// <summary>
    /// Stage flow: IDLE while initStage builds levels, READY once they are built, PLAY after
    /// OnPlayButton, FINISH after death.
    /// </summary>
    public enum GameStates
    {
        IDLE,
        READY,
        PLAY,
        PAUSE,
        FINISH
    }
    
    [System.Serializable]
	public class cLevelSources
	{
		public BgType   BackgroundType;
		public GameObject[] Levels;
    }

    /// <summary>
    /// Position is the 0-based tile index where the letter appears; TextIndex is the letter's slot
    /// in PlayData.GetAlphabet and in BonusObject.
    /// </summary>
    private class BonusItem
    {
        public int Position;
        public int TextIndex;

        public BonusItem(int _p, int _t)
        {
            Position = _p;
            TextIndex = _t;
        }
    }

    [System.Serializable]
    public class cLevelDesign
    {
        public BgType BackgroundType;
        public int Count;
    }

	/// <summary>
	/// Caches the AudioSource that OnGetGold and OnGetAlphabet play from.
	/// </summary>
	void Start()
    {
        AudioPlayer = GetComponent<AudioSource>();

        RefreshTotalGoldUI();
    }
    
    /// <summary>
    /// Loads the saved press counter before SetBonusCondition, which offsets the letter steps by
    /// it.
    /// </summary>
    void Awake()
    {
        BONUS_PASSED_LAST_GETTING_POSITION = PlayData.GetBonusPassedLastGettingPosition();
        SetBonusCondition();
        SetOnAndOff();
        GeneratedFriendStep = new List<int>();
    }

    public void SetReadyByPause()
    {
    }

    /// <summary>
    /// Saves the current press count, then restarts it from zero and marks a bonus as taken.
    /// </summary>
    public void InitBonusPassed()
    {
        PlayData.SetBonusPassedLastGettingPosition(BONUS_PASSED_LAST_GETTING_POSITION);
        BONUS_PASSED_LAST_GETTING_POSITION = 0;
        isGetBonus = true;
    }

    /// <summary>
    /// Draws a step for each missing letter. Each draw is 180..521 with a 20% chance and 523..539
    /// otherwise, and is added to the previous position + 1, with the saved press count subtracted
    /// from the first. Example: a count of 100 and draws of 530 and 525 give positions 430 and 525
    /// + 431 = 956.
    /// </summary>
    public void SetBonusCondition()
    {
        BonusGenData = new List<BonusItem>();
        bool[] getArr = PlayData.GetAlphabet();
        for (int i = 0; i < getArr.GetLength(0); i++)
        {
            if (!getArr[i])
                BonusGenData.Add(new BonusItem(0, i));
        }

        int addedValue = BONUS_PASSED_LAST_GETTING_POSITION * -1;

        for (int i = 0; i < BonusGenData.Count; i++)
        {
            int randomNum = 0;
            int randomRate = UnityEngine.Random.Range(0, 100);
            if (randomRate < 20)
                randomNum = UnityEngine.Random.Range(180, 522);
            else
                randomNum = UnityEngine.Random.Range(523, 540);
            randomNum += addedValue;
            // A large press count can push the first position below 1; it is then clamped to step
            // 10 rather than dropped.
            if (randomNum < 1)
            {
                randomNum = 10;
            }
            BonusGenData[i].Position = randomNum;
            // Positions are cumulative and every draw is at least 180, so each letter comes
            // strictly after the one before.
            addedValue = randomNum + 1;
        }
    }

    /// <summary>
    /// Linear search for the letter placed at targetStep; returns its list index, or -1 when
    /// nothing matches or the list is null.
    /// </summary>
    int GetBonusIndex(int targetStep)
    {
        if (BonusGenData == null)
            return -1;
        int retIndex = -1;

        try
        {
            for (int i = 0; i < BonusGenData.Count; i++)
            {
                if (targetStep == BonusGenData[i].Position)
                {
                    retIndex = i;
                    break;
                }
            }
        }
        catch(System.NullReferenceException e)
        {
            Debug.Log(e.ToString());
        }

        return retIndex;
    }

    /// <summary>
    /// In-place shuffle: Random.Range with int bounds excludes the upper bound, so r falls in
    /// t..Length-1 and each element either stays or swaps with a later one.
    /// </summary>
    void reshuffle(int[] values)
    {
        // Knuth shuffle algorithm :: courtesy of Wikipedia :)
        for (int t = 0; t < values.Length; t++)
        {
            int tmp = values[t];
            int r = UnityEngine.Random.Range(t, values.Length);
            values[t] = values[r];
            values[r] = tmp;
        }
    }

    /// <summary>
    /// Expects at least two entries: index 0 is the basic plate and index 1 the turn plate.
    /// </summary>
    public void SetPlate(GameObject[] Plates)
    {
        BasicPlate = Plates[0];
        TurnPlate = Plates[1];
    }

    /// <summary>
    /// Resets the lists and state, passes the plates to every tile of every level object, builds
    /// initLevelCount levels, places the player on the first tile at step 1, and grants the
    /// once-a-day reward.
    /// </summary>
    private void initStage()
	{
        SendAnalyticsPlayStart();

        removeLevelCount = 0;
		Tiles = new List<GameObject>();
        Levels = new List<GameObject>();
        KeyIsTurn = new List<bool>();
        TileDirection = new List<bool>();


        // Every tile in every source gets the plates, not only the levels that end up drawn, so
        // later draws need no setup.
        int firstLength = LevelPrefabs.Count;
        for (int i = 0; i < firstLength; i++)
        {
            cLevelSources level = LevelPrefabs[i];
            int secondLength = level.Levels.GetLength(0);
            for (int j = 0; j < secondLength; j++)
            {
                // 하나의 레벨
                mLevel lvl_mLevel = level.Levels[j].GetComponent<mLevel>();
                int tileCount = lvl_mLevel.Tiles.GetLength(0);
                for (int k = 0; k < tileCount; k++)
                {
                    // mTile의 SetPlate에다 넣음.
                    lvl_mLevel.Tiles[k].GetComponent<mTile>().SetPlate(new GameObject[] { BasicPlate, TurnPlate });
                }
            }
        }

        GameState = GameStates.IDLE;

        for (int i = 0; i < initLevelCount; i++)
        {
            AddLevelByRandom();
        }

        GameObject firstTile = GetNextTile();

        // firstTile is Tiles[0] here, because the first level's silent move has already left step
        // at 1.
        Player.SendMessage("InitPlayer", firstTile);
        
        GameState = GameStates.READY;
        // Step is reset, and MovePlayerSilence below moves it to 1 again, so play starts on
        // Tiles[0] with correctKey taken from Tiles[1].
        step = 0;
        removeLevelCount = 0;
        StepText.text = "1";
        gaugeCount = maxActionGaugeTime;

        // Once per day: the attendance count rises by one, 200 gold is added and a reward popup is
        // queued; the character popup is queued 0.1 s later.
        if (PlayData.IsFirstPlayOnToday())
        {
            PlayData.IncreasetAttendanceCount();
            PlayData.AddGold(200);
            RefreshCurGoldUI();
            cPopup pop = new cPopup();
            pop.Panel = DailyRewardPopup.gameObject;
            pop.Manager = PopupManager;
            pop.Title = SmartLocalization.LanguageManager.Instance.GetTextValue("Pop.DailyReward");
            pop.Gold = 200;
            PopupManager.SendMessage("AddPopup", pop);

            Invoke("AddChrRewardPopup", 0.1f);
        }

        MovePlayerSilence();
    }

    /// <summary>
    /// Queues a new-character popup for each attendance threshold reached now but not at the last
    /// recorded count. The thresholds ascend, so the loop stops at the first one not reached.
    /// Example: last 6 and now 8 gives only the 7 popup, and 15 ends the loop.
    /// </summary>
    void AddChrRewardPopup()
    {
        int attendanceCount = PlayData.GetAttendanceCount();
        int lastAttendanceCount = PlayData.GetAttendanceCountLast();

        print(attendanceCount + ", " + lastAttendanceCount);

        int[] reqComboArr = {
            3
            ,7
            ,15
            ,30
            ,60
            ,90
        };

        for (int i = 0; i < reqComboArr.GetLength(0); i++)
        {
            int reqCombo = reqComboArr[i];
            if (attendanceCount >= reqCombo)
            {
                if (lastAttendanceCount < reqCombo)
                {
                    print("AttendanceCombo: " + reqCombo);
                    cPopup pop = new cPopup();
                    pop.Panel = NewAttendanceCharacterPopup.gameObject;
                    pop.Manager = PopupManager;
                    pop.Title = SmartLocalization.LanguageManager.Instance.GetTextValue("Pop.NewChr");
                    pop.Title += "\n";
                    pop.Title += SmartLocalization.LanguageManager.Instance.GetTextValue("Chr.Req.AttendanceHeader");
                    pop.Title += reqCombo.ToString();
                    pop.Title += SmartLocalization.LanguageManager.Instance.GetTextValue("Chr.Req.AttendanceFooter");
                    PopupManager.SendMessage("AddPopup", pop);
                }
            }
            else
            {
                break;
            }
        }
        
    }

    /// <summary>
    /// Counts a play and enters PLAY, which the button handlers and the gauge tick require.
    /// </summary>
    public void OnPlayButton()
    {
        PlayData.IncreasePlayCount();
        GameState = GameStates.PLAY;
        RefreshBestStepUI();

        // The gauge ticks every 0.05 s, and each tick drains 0.05 s worth of the per-second rate.
        InvokeRepeating("SetGaugeOnUpdate", 0.1f, 0.05f);
    }

    /// <summary>
    /// Needs a CharacterData component on Player.
    /// </summary>
    string GetChrName()
    {
        return Player.GetComponent<CharacterData>().title;
    }
    
    /// <summary>
    /// Reports the selected character's id and name to Unity Analytics on each stage setup.
    /// </summary>
    void SendAnalyticsPlayStart()
    {
        string eventName = "CharacterPlayCount";
        Dictionary<string, object> options = new Dictionary<string, object>();
        options.Add("CharacterId", PlayData.GetCharacterId());
        options.Add("CharacterName", GetChrName());
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, options);
    }
    
#region Game PLAY

    void SetGaugeOnUpdate()
    {
        if (GameState != GameStates.PLAY)
            return;
        // Example: at 1500 per second, each 0.05 s tick removes 75 of the 5000 units, whatever the
        // frame rate.
        gaugeCount -= (int)(ActionGaugeReduceValue * 0.05f);
        ActionGauge.value = gaugeCount;
        // When the gauge is empty, the player dies on the tile it stands on, Tiles[step - 1], with
        // the index clamped to 0. Later ticks return early once the state is FINISH.
        if (gaugeCount <= 0)
        {
            int curStepPosition = step - 1;
            if (curStepPosition < 0)
                curStepPosition = 0;
            OnPlayerDie(Tiles[curStepPosition]);
            GameState = GameStates.FINISH;
        }
    }
    
    /// <summary>
    /// Toggles a 0.1 s timer that steps forward on its own.
    /// </summary>
    public void SetAutoMove()
    {
        IS_AUTO_PLAY = !IS_AUTO_PLAY;
        if (IS_AUTO_PLAY)
            InvokeRepeating("AUTO_MOVE", 0.1f, 0.1f);
        else
            CancelInvoke("AUTO_MOVE");
    }

    /// <summary>
    /// Advances one tile like a correct move, but checks neither correctKey nor GameState.
    /// </summary>
    void AUTO_MOVE()
    {
        SetStep(step++);
        OnCorrect();
        GameObject nextTile = GetNextTile();
        Player.SendMessage("MoveToTarget", nextTile);
    }

	/// <summary>
	/// Move and turn buttons are ignored outside PLAY; the chosen action is then checked against
	/// correctKey.
	/// </summary>
	public void OnMoveButton()
    {
		if (GameState == GameStates.PLAY)
		{
			MovePlayer();
		}
    }

    public void OnTurnButton()
    {
		if (GameState == GameStates.PLAY)
		{
			TurnPlayer();
		}
    }

    /// <summary>
    /// Every press in PLAY counts toward the bonus counter, whether it is correct or not. With
    /// direction keys, the meaning depends on the tile the player stands on, TileDirection[step -
    /// 1]: when it is true, right turns and left moves; when it is false, the reverse.
    /// </summary>
    public void OnRightButton()
    {
		if (GameState == GameStates.PLAY)
		{
            BONUS_PASSED_LAST_GETTING_POSITION++;
			if (PlayData.GetKeyTypeIsDirection())
			{
				if (TileDirection[step - 1])
					TurnPlayer();
				else 
					MovePlayer();
			}
			else
			{
				MovePlayer();
			}
		}
    }

    /// <summary>
    /// Mirror of OnRightButton: same counter, opposite mapping.
    /// </summary>
    public void OnLeftButton()
    {
		if (GameState == GameStates.PLAY)
		{
            BONUS_PASSED_LAST_GETTING_POSITION++;
            if (PlayData.GetKeyTypeIsDirection())
			{
				if (TileDirection[step - 1])
					MovePlayer();
				else
					TurnPlayer();
			}
			else
			{
				TurnPlayer();
			}
		}
    }

    /// <summary>
    /// Places the player without animation on Tiles[step - 1] (Tiles[0] at step 0), then advances
    /// step.
    /// </summary>
    void MovePlayerSilence()
    {
        Player.SendMessage("MoveToTargetSilence", GetNextTile());
        SetStep(step++);
    }

	/// <summary>
	/// A plain move is correct only when the tile ahead is not a turn tile; the player then lands
	/// on the tile that was ahead.
	/// </summary>
	void MovePlayer()
    {
        if (!correctKey)
        {
            SetStep(step++);
            OnCorrect();
            GameObject nextTile = GetNextTile();
            Player.SendMessage("MoveToTarget", nextTile);
        }
        else
        {
            // Wrong key: the player dies on the tile ahead, Tiles[step].
            OnPlayerDie(Tiles[step]);
        }
    }

    /// <summary>
    /// Correct only when the tile ahead is a turn tile; the facing flips before the animated move,
    /// so the player heads the new way.
    /// </summary>
    void TurnPlayer()
    {
        if (correctKey)
        {
            SetStep(step++);
            OnCorrect();
            GameObject nextTile = GetNextTile();
            isLeft = !isLeft;

            if (isLeft)
            {
                Player.transform.rotation = Quaternion.Euler(Player.transform.rotation.x, 270, Player.transform.rotation.z);
            }
            else
            {
                Player.transform.rotation = Quaternion.Euler(Player.transform.rotation.x, 0, Player.transform.rotation.z);
            }
            Player.SendMessage("MoveToTarget", nextTile);
        }
        else
        {
            OnPlayerDie(Tiles[step]);
        }
    }

    /// <summary>
    /// Returns the tile the player is on or moving to: Tiles[step - 1], or Tiles[0] while step is
    /// 0.
    /// </summary>
    GameObject GetNextTile()
    {
        if (step > 0)
            return Tiles[step - 1];
        else
            return Tiles[step];
    }

#endregion
    
    /// <summary>
    /// Returns the first source with the requested background, or null.
    /// </summary>
    cLevelSources GetLevelsSourceByType(BgType wannaType)
	{
        for (int i = 0; i < LevelPrefabs.Count; i++)
        {
            cLevelSources ls = LevelPrefabs[i];
            if (ls.BackgroundType == wannaType)
                return ls;
        }

        return null;
	}

    // At Awake
    void SetOnAndOff()
    {
        for (int i = 0; i < LevelPrefabs.Count; i++)
        {
            cLevelSources ls = LevelPrefabs[i];
            ls.Levels[0].gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Appends one level: it picks a background from LevelDesign, draws a level object from that
    /// source, aligns it after the previous level, and appends its tiles, key map and directions to
    /// the parallel lists while placing turn, bonus and friend markers.
    /// </summary>
    void AddLevelByRandom()
    {
        bool isStart = false;

        // SEA is the fallback once every LevelDesign count is spent. Example: [SAND 2, GRASS 1]
        // gives SAND, SAND, GRASS, then SEA for every later level.
        cLevelSources levelSource = GetLevelsSourceByType(BgType.SEA);

        for (int i = 0; i < LevelDesign.Count; i++)
        {
            cLevelDesign eachDesign = LevelDesign[i];
            if (eachDesign.Count > 0)
            {
                levelSource = GetLevelsSourceByType(eachDesign.BackgroundType);
                LevelDesign[i].Count--;
                break;
            }
        }

        int randomed;
        // 전체 레벨 가짓수
        int readLevelCount = levelSource.Levels.GetLength(0);
        // 이전에 배치된 레벨을 배제한 리스트
        List<int> list = new List<int>();
        // The source needs an index other than the last two picks; otherwise list is empty and
        // list[0] throws.
        for (int i = 0; i < readLevelCount; i++)
        {
            if (i == LastPlacedLevelIndex || i == BeforeLastPlacedLevelIndex)
                continue;
            list.Add(i);
        }
        // 배치할 랜덤한 배경 레벨의 인덱스
        randomed = list[UnityEngine.Random.Range(0, list.Count)];
        BeforeLastPlacedLevelIndex = LastPlacedLevelIndex;
        LastPlacedLevelIndex = randomed;

        int LevelCount = Levels.Count;
        // With more than four levels listed, the third from the end is hidden before the new one
        // is added; for example, at five levels Levels[2] goes inactive.
        if (LevelCount > 4)
        {
            Levels[LevelCount - 3].SetActive(false);
        }

        GameObject levelToSpawn = levelSource.Levels[randomed];

        levelToSpawn.SetActive(true);

        mLevel lvl_mLevel = levelToSpawn.transform.GetComponent<mLevel>();
        if (Levels.Count > 0)
        {
            // 이전 레벨
            GameObject prevLevel = Levels[LevelCount - 1];
            // 이전 레벨에서 mLevel 스크립트를 가지고 옴.
            mLevel prevLevel_mLevel = prevLevel.transform.GetComponent<mLevel>();
            // 이전 레벨의 끝 타일 인덱스가
            int colSubFactor = prevLevel_mLevel.GetEndTileCol();
            // 현재 뽑은 레벨의 시작 타일 인덱스
            int colAddFactor = lvl_mLevel.GetStartTileCol();
            // 이전 레벨과 생성할 레벨 사이의 컬럼 수
            float result = colSubFactor - colAddFactor;

            // Alignment starts from the previous level's position and shifts by a fixed diagonal.
            // The level is then moved so its first tile sits one colSize lower in x than the
            // previous level's Tiles[17], which requires each level to have at least 18 tiles.
            // Finally y is flattened to 0 locally.
            levelToSpawn.transform.position = prevLevel.transform.position;

            if (TileDirection[TileDirection.Count - 1])
            {
                result -= 1;
            }

            // Called before this level's tiles are appended, so Tiles.Count is the global index of
            // its first tile.
            lvl_mLevel.generateMetaInfo(TileDirection[TileDirection.Count - 1], Tiles.Count);

            levelToSpawn.transform.position += new Vector3(-288, 0, 288);

            Vector3 prevTileLast = prevLevel_mLevel.Tiles[17].transform.position;
            // 새로운 레벨 첫 타일
            Vector3 thisTileFirst = lvl_mLevel.Tiles[0].transform.position;
            Vector3 rangeToMove = thisTileFirst;
            rangeToMove.x += colSize;
            rangeToMove.z -= 0;
            rangeToMove = rangeToMove - prevTileLast;

            levelToSpawn.transform.position -= rangeToMove;

            levelToSpawn.transform.localPosition = new Vector3(levelToSpawn.transform.localPosition.x, 0, levelToSpawn.transform.localPosition.z);

            // When the last listed tile's direction is false, the level shifts one more colSize on
            // both x and z.
            if (!TileDirection[TileDirection.Count - 1])
            {
                levelToSpawn.transform.position += new Vector3(colSize, 0, colSize);
            }
        }
        else
        {
            GameObject firstTile = lvl_mLevel.GetStartTile();

            Player.SendMessage("MoveToTargetSilence", firstTile);

            levelToSpawn.transform.localPosition = new Vector3(levelToSpawn.transform.position.x, 0, levelToSpawn.transform.position.z);
            isStart = true;
        }

        Levels.Add(levelToSpawn);

        int tilesLength = Tiles.Count;

        GameObject[] Plates = { BasicPlate, TurnPlate };

        int tilesCount = lvl_mLevel.Tiles.GetLength(0);
        for (int i = 0; i < tilesCount; i++)
        {
            GameObject _tile = lvl_mLevel.Tiles[i];
            // Step is 1-based: the tile at index n gets n + 1, which is the value shown while
            // standing on it.
            _tile.GetComponent<mTile>().Step = Tiles.Count + 1;
            Tiles.Add(_tile);

            bool turnTile = lvl_mLevel.GetKeyMaps()[i];
            // For a level's first tile this amounts to turnTile = map value OR correctKey; for
            // example, correctKey true with a map value of false gives true.
            if ((i == 0) && (correctKey != turnTile))
            {
                turnTile = true;
            }
            KeyIsTurn.Add(turnTile);

            TileDirection.Add(lvl_mLevel.GetDirection()[i]);

            // The turn marker goes on the previous tile, where the player stands when the turn key
            // is due; for the very first tile that index would be -1, so that tile must not be a
            // turn.
            if (turnTile)
            {
                Tiles[Tiles.Count - 2].SendMessage("SetTurnTileVisual");
            }

            // For a level's first tile, once more than two tiles exist, a tile facing the same way
            // as the next one gets the move visual.
            if (Tiles.Count > 2)
            {
                if (i == 0)
                {
                    if (_tile.GetComponent<mTile>().IsDirLeft == lvl_mLevel.Tiles[i + 1].GetComponent<mTile>().IsDirLeft)
                    {
                        _tile.SendMessage("SetMoveTileVisual");
                    }
                }
            }

            // curStepIndex is the 0-based global index. As with turn markers, the letter is shown
            // on the previous tile, and the first two tiles never get one.
            int curStepIndex = tilesLength + i;
            int bonusIndex = GetBonusIndex(curStepIndex);
            if (bonusIndex > -1)
            {
                if (Tiles.Count > 2)
                {
                    BonusItem bItem = BonusGenData[bonusIndex];
                    BonusObject[bItem.TextIndex].gameObject.SetActive(true);
                    Tiles[Tiles.Count - 2].SendMessage("SetAlphabet", bItem.TextIndex);
                    Tiles[Tiles.Count - 2].SendMessage("SetBonusObject", BonusObject[bItem.TextIndex]);
                }
            }
        }

        // Counts the levels added beyond initLevelCount + 1.
        if (Levels.Count > initLevelCount + 1)
        {
            removeLevelCount++;
        }

        // Runs once per component: the initial facing comes from the second tile's direction in
        // the first level built, giving yaw 270 when true and 0 when false.
        if (!isInitPlayerRotation)
        {
            bool initDirection = lvl_mLevel.GetDirection()[1];
            if (initDirection)
            {
                Player.transform.rotation = Quaternion.Euler(Player.transform.rotation.x, 270, Player.transform.rotation.z);
            }
            else
            {
                Player.transform.rotation = Quaternion.Euler(Player.transform.rotation.x, 0, Player.transform.rotation.z);
            }
            isInitPlayerRotation = true;
        }

        // Rescans all listed tiles each time a level is added; GeneratedFriendStep stops repeated
        // markers.
        InitFriends();
        
		if (isStart)
		{
            MovePlayerSilence();
        }
    }

    /// <summary>
    /// Marks the tile whose 1-based Step equals a friend's best step; only the first friend listed
    /// for that step gets the marker. Skipped unless a friend list exists and PlayData reports a
    /// login.
    /// </summary>
    public void InitFriends()
    {
        if (mFacebook.Friends == null || (!PlayData.GetFacebookLoginState()))
            return;

        for (int i = 0; i < Tiles.Count; i++)
        {
            if (Tiles[i] != null)
            {
                int tileStep = Tiles[i].GetComponent<mTile>().Step;
                for (int j = 0; j < mFacebook.Friends.Count; j++)
                {
                    if (tileStep == mFacebook.Friends[j].BestStep && (!GeneratedFriendStep.Contains(tileStep)))
                    {
                        Tiles[i].SendMessage("MakeFriend", mFacebook.Friends[j]);
                        GeneratedFriendStep.Add(tileStep);
                    }
                }
            }
        }
        
    }

    #region Game EFFECT

    /// <summary>
    /// Reads the step field, not newStep; callers pass step++, so the field is already incremented.
    /// It updates the display, loads correctKey for Tiles[step] and raises the drain: after 100
    /// steps from 1500, the drain is 2300 per second, or 115 per tick.
    /// </summary>
    void SetStep(int newStep)
    {
        StepText.text = step.ToString();
        UiManager.IncreasCountEfx(StepText.gameObject, 0.6f, 1.0f);

        if (step >= KeyIsTurn.Count)
            return;

        if (step < 1000)
            ActionGaugeReduceValue += 8;

        correctKey = KeyIsTurn[step];

        // Appends a level when 18 listed tiles remain from step onward; for example, with 60 tiles
        // this happens at step 42.
        if (step == KeyIsTurn.Count - 18)
        {
            AddLevelByRandom();
        }
    }

    /// <summary>
    /// False when cur lies farther along +z than prev; true otherwise, including when prev is null.
    /// </summary>
    bool GetDirection(GameObject prev, GameObject cur)
    {
        if (prev == null)
        {
            return true;
        }

        if (prev.transform.position.z < cur.transform.position.z)
            return false;

        return true;
    }

    /// <summary>
    /// Adds 1500 units at the default 30 percent, capped at 5000; for example, 4200 becomes 5000.
    /// </summary>
    void RecoveryActionGauge()
    {
        gaugeCount += (int)((float)maxActionGaugeTime * (float)OnStepRecoveryPercent * 0.01f);
        if (gaugeCount > maxActionGaugeTime)
            gaugeCount = maxActionGaugeTime;
    }

    /// <summary>
    /// Refills the gauge and shows the running step as the best once it passes the saved best; the
    /// saved best is updated in OnPlayerDie.
    /// </summary>
    void OnCorrect()
    {
        RecoveryActionGauge();

        int bestStep = PlayData.GetBestStep();
        if (step > bestStep)
        {
            RefreshBestStepUI(step);
        }
    }

    /// <summary>
    /// Ends the run: saves the last, best and total steps, pushes scores when a new best is set,
    /// refreshes the UI, reports analytics, turns the player toward the tile's side, shakes the
    /// camera and schedules the flag 1 s later.
    /// </summary>
    void OnPlayerDie(GameObject targetTile)
    {
        RecordText.text = step.ToString();
        GameState = GameStates.FINISH;
        PlayData.SetLastStep(step);
        isNewBest = PlayData.SetBestStep(step);
        PlayData.IsThisTimeBest = isNewBest;
        if (isNewBest)
            mFacebook.SetScores();
        PlayData.AddTotalStep(step);
        RefreshBestStepUI();
        RefreshCurGoldUI();
        // The steps taken since the last letter, over all runs, become the base for the next bonus
        // offset.
        PlayData.SetBonusPassedLastGettingPosition(BONUS_PASSED_LAST_GETTING_POSITION);
        // The level name comes from the tile's grandparent, so tiles must sit two levels below
        // their level object.
        SendAnalyticsGameOver(step, targetTile.transform.parent.parent.gameObject.name);
        Player.GetComponent<mPlayer>().isLeft = targetTile.GetComponent<mTile>().IsDirLeft;
        Camera.main.SendMessage("ShakeCamera", Player);

        Invoke("ShowBestFlag", 1);

        PlayData.SetLastRecord(step);
        Player.SendMessage("OnDie", targetTile);
    }

    private void SendAnalyticsGameOver(int _step, string _levelName)
    {
        string eventName = "GameOver";
        Dictionary<string, object> options = new Dictionary<string, object>();
        options.Add("Step", _step);
        options.Add("LevelName", _levelName);
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, options);
    }

    /// <summary>
    /// Shows the best flag or a grave and needs children named Grave, BestFlag and LandingEfx. The
    /// flag drops from 300 above the current tile to y 35 after 0.3 s, then plays the landing
    /// particles, squashes to half height and back in 0.1 s steps, and shakes the player.
    /// </summary>
    public void ShowBestFlag()
    {
        if (isNewBest)
        {
            FlagBest.transform.FindChild("Grave").gameObject.SetActive(false);
            FlagBest.transform.FindChild("BestFlag").gameObject.SetActive(true);
        }
        else
        {
            FlagBest.transform.FindChild("Grave").gameObject.SetActive(true);
            FlagBest.transform.FindChild("BestFlag").gameObject.SetActive(false);
        }
        FlagBest.transform.localRotation = Quaternion.Euler(0, 303, 0);
        ParticleSystem LandingEfx = FlagBest.transform.FindChild("LandingEfx").gameObject.GetComponent<ParticleSystem>();

        Vector3 next = GetNextTile().transform.position;
        next.y += 300;
        FlagBest.transform.position = next;

        FlagBest.transform.DOMoveY(35, 0.3f, false).SetEase(Ease.InCirc).SetDelay(0.3f).OnComplete(() =>
        {
            LandingEfx.Play();

            FlagBest.transform.DOScaleY(0.5f, 0.1f).OnComplete(() =>
            {
                FlagBest.transform.DOScaleY(1.0f, 0.1f).OnComplete(() =>
                {
                    Player.transform.DOShakePosition(0.5f, 3, 10, 90, false);
                });
            });
        });
    }
    
    /// <summary>
    /// Gold is this run's total, shown by RefreshCurGoldUI; the same amount goes to the saved
    /// total, whose texts refresh now.
    /// </summary>
    public void OnGetGold(int goldValue)
    {
        Gold += goldValue;
        PlayData.AddGold(goldValue);
        RefreshTotalGoldUI();
        AudioPlayer.PlayOneShot(AudioPlayer.clip);
    }

    /// <summary>
    /// Marks the letter as collected in PlayData and tells BonusInPlayObj to refresh.
    /// </summary>
    public void OnGetAlphabet(int alphabet)
    {
        PlayData.SetAlphabet(alphabet);
        BonusInPlayObj.SendMessage("SetStatus");
        AudioPlayer.PlayOneShot(AudioPlayer.clip);
    }

    /// <summary>
    /// Shows the saved best in every best-record text.
    /// </summary>
    void RefreshBestStepUI()
    {
        int recordElements = BestRecordTexts.GetLength(0);
        
        string getBestStepScore = PlayData.GetBestStep().ToString();
        
        for (int i = 0; i < recordElements; i++)
        {
            BestRecordTexts[i].text = getBestStepScore;
        }
    }

    /// <summary>
    /// Same as above, but with an explicit value, so OnCorrect can show a best being beaten during
    /// play.
    /// </summary>
    void RefreshBestStepUI(int bestValue)
    {
        int recordElements = BestRecordTexts.GetLength(0);

        string getBestStepScore = bestValue.ToString();

        for (int i = 0; i < recordElements; i++)
        {
            BestRecordTexts[i].text = getBestStepScore;
        }
    }

    /// <summary>
    /// Shows this run's Gold in every current-gold text.
    /// </summary>
    void RefreshCurGoldUI()
    {
        int curArrLength = CurGoldTexts.GetLength(0);
        
        for (int i = 0; i < curArrLength; i++)
        {
            CurGoldTexts[i].text = Gold.ToString();
        }
    }

    /// <summary>
    /// Plays the count effect on each total-gold text and sets the text to the saved total.
    /// </summary>
    void RefreshTotalGoldUI()
    {
        int totalArrLength = TotalGoldTexts.GetLength(0);

        for (int i = 0; i < totalArrLength; i++)
        {
            UiManager.IncreasCountEfxSmall(TotalGoldTexts[i].gameObject);
            TotalGoldTexts[i].text = PlayData.GetGold().ToString();
        }
    }

#endregion
}
