/*
 * Runs a hexagon path game: Start reads the stored best score, builds the way templates and the
 * mesh combiners, and StartGame clears the board and places the first hexagon together with a
 * hidden spare at the same spot. Each frame Update calls CheckKeys, which rotates the current
 * hexagon, swaps it with the spare through a shrink-and-grow tween, or calls MakeNextMove.
 * MakeNextMove draws a line through the hexagon, finds the neighbour the line exits into, and then
 * places a new hexagon there, continues through an already placed one with a growing score, or
 * ends the game. The static board list, the current index, the spare and the StopGame and
 * RotatingHex flags are shared by the static and instance methods. iTween completion callbacks
 * reopen input after each animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainController : MonoBehaviour {

	/// <summary>
	/// Set in Start and passed to iTween as the callback target, so the oncomplete messages reach
	/// this component.
	/// </summary>
	public static MainController g_instance;

	//Настоящий дефолтный размер хексагона в единицах игровой сцены
	public static readonly Vector3 hexagonScale = new Vector3 ( 0.065f, 1.0f, 0.065f);
	public static readonly Vector3 swapHexagonScale = new Vector3 ( 0.6f, 1.0f, 0.6f);
	public static readonly Vector3 effectScale = new Vector3 ( 0.55f, 1.0f, 0.55f);

	/// <summary>
	/// Cells in one column sit offsetZ apart, and neighbouring columns are offsetX/2 apart and
	/// shifted by offsetZ/2. For example, exit side 1 from (0,-2.8) leads to (2.45,-1.4).
	/// </summary>
	public static readonly float offsetX = 4.9f;
	public static readonly float offsetZ = 2.8f;

	/// <summary>
	/// Sentinel that AddRedLine returns when no line can be drawn; MakeNextMove compares its result
	/// with it.
	/// </summary>
	public static readonly Vector2 Error = new Vector2 ( -1,-1);

	//Массив префабов хексагонов. Явно лучшее решение было бы задать префаб на сцене и создавать его копии при создании хексагона, но меня хватило только на это.
	public GameObject[] planeTrues;

	//Префаб игрового блока
	public GameObject activeGameRock;

	//Префаб хексагона с эффектом(круг увеличивающийся + аниматор)
	public GameObject planeToAnimate;

	public GameObject pandaliciousGo;
	public GameObject pandaPref;
	public GameObject pandaDotPref;
	/// <summary>
	/// MakeNextMove picks one of these at random for each chained hexagon, so it needs at least one
	/// clip once a chain can happen.
	/// </summary>
	public AudioClip[] effectSounds;
	public AudioClip nextMoveSound;
	public AudioClip rotateSound;
	public AudioClip swapSound;
	public AudioClip gameEndSound;

	public Material wayMaterial;

	public Material wayMaterialPref;
	public Material wayMaterialPrefHighlighted;

	public Material effectMat;
	public Material GameRockMaterial;

	public GUIText GUI_FPS;
	public GUIText GUI_Path;
	public GUIText GUI_Score;

	/// <summary>
	/// _score is the displayed total; _scorePath counts the lines drawn.
	/// </summary>
	public int _score;
	public int _scorePath;

	/// <summary>
	/// Created together in Start and emptied by ClearMeshCombiners at every StartGame.
	/// </summary>
	public static ManualMeshCombiner _waysSampleCombine;
	public static ManualMeshCombiner _waysHighlitedCombine;
	public static ManualMeshCombiner _waysBgCombine;

	/// <summary>
	/// Scratch list that GenerateHexagon clears and returns on every call.
	/// </summary>
	private List <GameObject> tempHexagon;
	private GameObject childWaysSample;
	private GameObject pandaTo;
	private GameObject pandaFrom;

	/// <summary>
	/// GenerateHexagon appends one way array per call, and callers copy the last entry; only
	/// CreateSwapHex removes its entry again.
	/// </summary>
	private List <WayLine[]> _hexagonWays;
	private List <WayLine> _waysPref; // Шаблоны возможных путей для хексагонов
	
	private DateTime _prevTimeFPS;

	/// <summary>
	/// Set from the stored best score in Start; while true, every StartGame shows the help.
	/// </summary>
	public static bool FirstTimeEverStart;

	/// <summary>
	/// CanUpdate turns input handling in Update on or off, and StopGame blocks input during a swap
	/// and after game over. RotatingHex holds the current hexagon's Rotate result from the last
	/// frame.
	/// </summary>
	public static bool CanUpdate;
	public static bool RotatingHex;
	public static bool StopGame;

	/// <summary>
	/// Either "Standart" or "Lux"; only "Standart" treats the origin as a losing cell.
	/// </summary>
	public static string GameMode;
	
	private int _objIndex;
	private Vector3 pandaDotDefaultPosition;
	private Vector2 posNextMove;
	/// <summary>
	/// Points for the next hexagon in a move: 1 for a fresh cell, plus one for each placed hexagon
	/// the path re-enters.
	/// </summary>
	private int _scoreCounter;
	private int _counterFPS;
	private int _bestScore;

	//Направление пути входа (int)
	private byte _fromWayIn;
	// С какой стороны входим
	private bool _fromSide;
	/// <summary>
	/// Spare hexagon at the current hexagon's position, kept hidden under toSwapHex until
	/// OnSwapEnded exchanges it.
	/// </summary>
	private static HexagonInfo _swapHex;
	private static GameObject activeHex;
	private static GameObject toSwapHex;
	/// <summary>
	/// Used only to pick effect sounds; the hexagon layouts use UnityEngine.Random.
	/// </summary>
	private System.Random ran;
	//Можно ли делать следующий ход
	private bool canDoNextMove;
	/// <summary>
	/// Limits the big effect to one per player move.
	/// </summary>
	private bool pandaliciousCreated;
	/// <summary>
	/// Static copies of the clips so the static TurnHex and SwapHexagon methods can play them.
	/// </summary>
	private static AudioClip RotateSound;
	private static AudioClip SwapSound;

	/// <summary>
	/// New hexagons are always appended, so after StartGame and each new-cell move _curHexagon is
	/// the last index.
	/// </summary>
	private static List <HexagonInfo> _stageObjectsInfo; // Список с информацией об всех созданных объектах
	/// <summary>
	/// Shared by every key repeat, so pressing another key restarts the timer of a key that is
	/// still held.
	/// </summary>
	private static DateTime _prevTime; // Время последнего нажатия на кнопку

	private static int _curHexagon;

	/// <summary>
	/// These flags tell a fresh press, which acts at once, from a held key, which repeats on a
	/// timer; each flag is cleared when its key is released.
	/// </summary>
	private static bool _keyDownRight = false;
	private static bool _keyDownLeft = false;
	private static bool _keyDownSpace = false;
	private static bool _keyDownTab = false;

	/// <summary>
	/// CreateRelation must run before any hexagon is generated, because GenerateHexagon picks
	/// random indices into _waysPref.
	/// </summary>
	private void Start () {
		g_instance = this;
		SwapSound = swapSound;
		RotateSound = rotateSound;
		ran = new System.Random ();
		HighscoresManager.Initialize ();

		//загрузка значение максимального текущего результата
		int[] scores = PlayerPrefsX.GetIntArray ("BestScore");
		// A missing array and an empty array are both treated as a first run. A one-element zero
		// array is written, so the next launch reads a best score of 0 and FirstTimeEverStart
		// becomes false.
		if(scores != null)
		{
			if( scores.Length > 0)
			{
				FirstTimeEverStart = false;
				_bestScore = scores[0];
			}
			else
			{
				FirstTimeEverStart = true;
				PlayerPrefsX.SetIntArray ("BestScore", new int[1]);
				_bestScore = 0;
			}
		}else
		{
			FirstTimeEverStart = true;
			PlayerPrefsX.SetIntArray ("BestScore", new int[1]);
			_bestScore = 0;
		}

		// These serve as parents: childWaysSample holds the sample-way combiner, activeHex carries
		// the current hexagon for the scale tweens, and toSwapHex holds the hidden spare.
		childWaysSample = new GameObject ();			
		activeHex = new GameObject ();
		toSwapHex = new GameObject ();

		childWaysSample.name = "childWaysSample";
		activeHex.name = "activeHex";
		toSwapHex.name = "toSwapHex";

		childWaysSample.transform.parent = g_instance.gameObject.transform;
		activeHex.transform.parent = g_instance.gameObject.transform;
		toSwapHex.transform.parent = g_instance.gameObject.transform;

		_prevTimeFPS = _prevTime = DateTime.Now;
		// The dot's place in the scene, which a Standart game puts it back to
		pandaDotDefaultPosition = pandaDotPref.transform.position;

		_hexagonWays = new List <WayLine[]>();
		_stageObjectsInfo = new List <HexagonInfo> ();
		_waysPref = new List <WayLine> ();
		tempHexagon = new List<GameObject> ();

		_swapHex = null;

		CreateRelation ();
		_waysBgCombine = new ManualMeshCombiner(GameRockMaterial,"RockCombiner", g_instance.gameObject);
		_waysHighlitedCombine = new ManualMeshCombiner(wayMaterialPrefHighlighted,"HighlitedWay Combiner", g_instance.gameObject);
		_waysSampleCombine = new ManualMeshCombiner(wayMaterialPref,"SampleWay Combiner", childWaysSample);

		// Input stays off until StartGame.
		CanUpdate = false;
	}

	//Очистка мешкомбинеров
	private void ClearMeshCombiners()
	{
		// Only one combiner is checked because Start creates all three together.
		if(_waysBgCombine != null)
		{
			_waysBgCombine.Clear();
			_waysHighlitedCombine.Clear();
			_waysSampleCombine.Clear();
		}
	}

	//Создание игровых блоков
	private void CreateGameRocks()
	{
		// Lays out 37 full random hexagons at height 1.25 in seven columns. Columns at x = ±7.35
		// hold 4 rows, x = ±4.9 hold 5, x = ±2.45 hold 6 and x = 0 holds 7. Each column is centred
		// on z = 0, so neighbouring columns are offset by half a row.
		for ( int i=0; i< 4; i++)
		{
			List <GameObject> hex = GenerateHexagon( offsetX * 1.5f, 1.25f, ( offsetZ * 1.5f ) - (offsetZ * i));
			_stageObjectsInfo.Add( new HexagonInfo(CopyWayArray(_hexagonWays[_hexagonWays.Count - 1]), hex));
			hex = GenerateHexagon( -offsetX * 1.5f, 1.25f, ( offsetZ * 1.5f ) - (offsetZ * i));
			_stageObjectsInfo.Add( new HexagonInfo(CopyWayArray(_hexagonWays[_hexagonWays.Count - 1]), hex));	
		}

		for ( int i=0; i< 5; i++)
		{
			List <GameObject> hex = GenerateHexagon( offsetX, 1.25f, ( offsetZ * 2 ) - (offsetZ * i));
			_stageObjectsInfo.Add( new HexagonInfo(CopyWayArray(_hexagonWays[_hexagonWays.Count - 1]), hex));
			hex = GenerateHexagon( -offsetX, 1.25f, ( offsetZ * 2 ) - (offsetZ * i));
			_stageObjectsInfo.Add( new HexagonInfo(CopyWayArray(_hexagonWays[_hexagonWays.Count - 1]), hex));	
		}

		for ( int i=0; i< 6; i++)
		{
			List <GameObject> hex = GenerateHexagon( offsetX * 0.5f, 1.25f, ( offsetZ * 2.5f ) - (offsetZ * i));
			_stageObjectsInfo.Add( new HexagonInfo(CopyWayArray(_hexagonWays[_hexagonWays.Count - 1]), hex));
			hex = GenerateHexagon( -offsetX * 0.5f, 1.25f, ( offsetZ * 2.5f ) - (offsetZ * i));
			_stageObjectsInfo.Add( new HexagonInfo(CopyWayArray(_hexagonWays[_hexagonWays.Count - 1]), hex));	
		}

		for ( int i=0; i< 7; i++)
		{
			List <GameObject> hex = GenerateHexagon( 0, 1.25f, ( offsetZ * 3 ) - (offsetZ * i));
			_stageObjectsInfo.Add( new HexagonInfo(CopyWayArray(_hexagonWays[_hexagonWays.Count - 1]), hex));	
		}
	}

	/// <summary>
	/// Reflects a side index across the axis through sides 0 and 3: 1 and 5 swap, 2 and 4 swap, and
	/// 0, 3 and any other value pass through unchanged.
	/// </summary>
	private int GetMirroredSideIndex(int index)
	{
		switch (index) {
		case 1:
			return 5;
		case 2:
			return 4;
		case 4:
			return 2;
		case 5:
			return 1;
		default:
			return index;
		}
	}

	//Создание хексагона выбранного типа по координатам
	private List<GameObject> GenerateHexagon(float x, float y, float z)
	{
		// The returned list is this field itself, so its contents last only until the next call.
		// Its first element is the rock base, lowered by 0.6 and flipped 180° about z, and it gets
		// a MeshCollider so touch raycasts can hit it.
		tempHexagon.Clear ();
		tempHexagon.Add (Instantiate (activeGameRock,new Vector3(x,y - 0.6f,z), Quaternion.identity) as GameObject);
		tempHexagon [tempHexagon.Count - 1].transform.Rotate (0, 0, 180);
		tempHexagon [tempHexagon.Count - 1].AddComponent(typeof(MeshCollider));

		List<WayLine> ways = new List<WayLine> ();

		// The twelve slots are numbered side*2 + half. Each free slot is paired with another free
		// slot by a random template, and every way uses two slots.
		List<int> usedSlots = new List<int> ();
		for (int i = 0; i < 12; i++) {
			bool searching = true;

			if(usedSlots.Contains(i))
			continue;

			// Retries random templates until both ends are free. Every template in CreateRelation
			// has x = 0, so the start slot (x + i/2)*2, plus 1 for odd i, equals i.
			while (searching){
				int r = UnityEngine.Random.Range(0, _waysPref.Count);
				if(i%2 == 0)
				{
					// For even slots the far end is mirrored through GetMirroredSideIndex before
					// rotating by i/2 sides, and its half is sideY; the mirrored copy is also
					// flipped in scale and has sideY inverted below, so the stored WayLine matches
					// what is drawn.
					if(!usedSlots.Contains((_waysPref[r].x + i/2) * 2) 
					   && !usedSlots.Contains((GetMirroredSideIndex(_waysPref[r].y)+i/2) % 6 * 2 + Convert.ToByte(_waysPref[r].sideY)))
					{
						// Example: i = 0 and r = 3 (template 0 to 2, sideY true). mirror(2) = 4,
						// so the end slot is (4+0)%6*2+1 = 9, and slots 0 and 9 are taken. The
						// stored way gets x = 0 and y = 4, and is then mirrored below.
						usedSlots.Add( (_waysPref[r].x + i/2) * 2);
						usedSlots.Add((GetMirroredSideIndex(_waysPref[r].y)+i/2) % 6 * 2 + Convert.ToByte(_waysPref[r].sideY));
						searching = false;
						// Raising each plane by 0.0005 per slot keeps the planes of one hexagon at
						// distinct heights.
						tempHexagon.Add(CreateGameObject(x,y + 0.0005f * i,z, r));
						ways.Add (_waysPref[r].Copy()); 
						// TurnCW(i/2) matches the 60° per side turn applied to the plane; x and y
						// are then overwritten with the already rotated side indices.
						ways[ways.Count - 1].TurnCW(i/2);			
						ways [ways.Count - 1].x = _waysPref [r].x + i / 2;
						ways [ways.Count - 1].y = (GetMirroredSideIndex(_waysPref [r].y) + i / 2) % 6;
						tempHexagon [tempHexagon.Count - 1].transform.Rotate (0, i / 2 * 60, 0);
						// x equals y only for template 0, which ends at slot i+1 on the same side.
						// That slot is already recorded, and i++ skips it.
						if (_waysPref[r].x == _waysPref[r].y)
						{
							i++;
						}
						else
						{
							ways[ways.Count - 1].sideX = true;
							// The negative x scale mirrors the plane to match the mirrored end
							// side.
							tempHexagon [tempHexagon.Count - 1].transform.localScale = new Vector3(-hexagonScale.x,hexagonScale.y,hexagonScale.z);
							ways[ways.Count - 1].sideY = !ways[ways.Count - 1].sideY;
						}
					}
				}
				else
				{
					if(!usedSlots.Contains((_waysPref[r].x + i/2) * 2 + 1) 
					   && !usedSlots.Contains((_waysPref[r].y+i/2) % 6 * 2 + Convert.ToByte(!_waysPref[r].sideY)))
					{
						// Example: i = 1 and r = 2 (template 0 to 1, sideY false). The start slot
						// is 1 and the end slot is (1+0)%6*2+1 = 3. For odd starts the end half
						// uses the inverse of the template's sideY.
						usedSlots.Add((_waysPref[r].x + i/2) * 2 + 1);
						usedSlots.Add((_waysPref[r].y+i/2) % 6 * 2 + Convert.ToByte(!_waysPref[r].sideY));
						searching = false;
						tempHexagon.Add (CreateGameObject(x,y + 0.0005f * i,z, r));
						ways.Add (_waysPref[r].Copy()); 
						ways[ways.Count - 1].TurnCW(i/2);			
						ways [ways.Count - 1].x = _waysPref [r].x + i / 2;
						ways [ways.Count - 1].y = (_waysPref [r].y + i / 2) % 6;
						tempHexagon [tempHexagon.Count - 1].transform.Rotate (0, i / 2 * 60, 0);
						if (_waysPref[r].x == _waysPref[r].y)
						{
							i ++;
						}
					}
				}
			}
		}
		_hexagonWays.Add (ways.ToArray ());

		return tempHexagon;
	}

//Создание хексагона для замены
	private void CreateSwapHex(float x, float y, float z)
	{
		// The old spare is destroyed first, so only one spare exists at a time.
		if (_swapHex != null) {
						_swapHex.Destroy ();
				}

		List <GameObject> tmp = GenerateHexagon(x,y,z);
		
		_swapHex = new HexagonInfo (CopyWayArray (_hexagonWays [_hexagonWays.Count - 1]), tmp);
		// The spare's ways now live in _swapHex, so their entry is popped.
		_hexagonWays.RemoveAt (_hexagonWays.Count - 1);
		_swapHex.Deactivate ();
		_swapHex.AddParent (toSwapHex);
	
	}

	//Создание пар
	private void CreateRelation()
	{
		// The list index r selects both this template and the planeTrues[r] prefab, so planeTrues
		// needs at least eleven prefabs in this order.
		_waysPref.Add (new WayLine(0,0,false,true,0));
		_waysPref.Add (new WayLine(0,1,false,true,1));
		_waysPref.Add (new WayLine(0,1,false,false,2));
		_waysPref.Add (new WayLine(0,2,false,true,3));
		_waysPref.Add (new WayLine(0,2,false,false,4));
		_waysPref.Add (new WayLine(0,3,false,true,5));
		_waysPref.Add (new WayLine(0,3,false,false,6));
		_waysPref.Add (new WayLine(0,4,false,true,7));
		_waysPref.Add (new WayLine(0,4,false,false,8));
		_waysPref.Add (new WayLine(0,5,false,true,9));
		_waysPref.Add (new WayLine(0,5,false,false,10));
	}

	public void StartGame()
	{
		StartGame ("Standart");
	}

	//Создание стандартной игры, т.е. первого шага
	public void StartGame(string gameMode)
	{
		// Next moves stay blocked until the appearance tween calls CanDoNextMove.
		canDoNextMove = false;
		ClearMeshCombiners();
		// Translates childWaysSample so that its y becomes 0.
		childWaysSample.transform.Translate (0, -childWaysSample.transform.position.y, 0);

		if (_stageObjectsInfo.Count > 0) {
						
						foreach (HexagonInfo hex in _stageObjectsInfo) {
								hex.Destroy ();
						}
						_stageObjectsInfo.Clear ();
		}

		GameMode = gameMode;
		switch (gameMode) {
				// The first hexagon sits at (0,-2.8) and is entered through side 0, whose
				// neighbour is the origin; CheckNextHexagon ends the game if the path reaches it
				// again.
				case "Standart":
						pandaPref.SetActiveRecursively (true);
						if (pandaFrom != null) {
												pandaFrom.SetActiveRecursively (false);
								}

						if (pandaTo != null) {
								pandaTo.SetActiveRecursively (false);
						}
						pandaDotPref.transform.localScale = Vector3.one;
						pandaDotPref.transform.position = this.pandaDotDefaultPosition;
						posNextMove = new Vector2 (0, -offsetZ);
						_fromWayIn = 0;
						break;
				// Starts at the corner cell (7.35,4.2), entered through side 1, whose neighbour
				// (9.8,5.6) is off the board. The pandas are made once and reused in later Lux
				// games.
				case "Lux":
						posNextMove = new Vector2 (offsetX * 1.5f, offsetZ * 1.5f);
			
						if (pandaFrom == null) {
								pandaFrom = Instantiate (pandaPref, new Vector3 (7.68f, -0.3f, 4.11f), Quaternion.identity) as GameObject;
								pandaFrom.transform.Rotate (0, 240, 0);
						}
						pandaDotPref.transform.localScale = new Vector3(0.5f,1,0.5f);
						pandaDotPref.transform.position = new Vector3(8.11f, 0.559f, 4.93f);
						if (pandaTo == null) {
								pandaTo = Instantiate (pandaPref, new Vector3 (-7.76f, -0.3f, -4.13f), Quaternion.identity) as GameObject;
								pandaTo.transform.Rotate (0, 60, 0);
						}
						pandaPref.SetActiveRecursively (false);
						_fromWayIn = 1;
						break;
				}

				tempHexagon = GenerateHexagon (posNextMove.x, 0.65f, posNextMove.y);
				_stageObjectsInfo.Add (new HexagonInfo (CopyWayArray (_hexagonWays [_hexagonWays.Count - 1]), tempHexagon));
				// The board list was just cleared, so the first hexagon is index 0.
				_curHexagon = 0;
				activeHex.transform.position = _stageObjectsInfo[_curHexagon].GetPosition();
				_stageObjectsInfo[_curHexagon].AddParent(activeHex);
				// Scale Vector3.up means zero width and depth; the tween grows x and z to 1 over
				// 0.5 s.
				activeHex.transform.localScale = Vector3.up;

				iTween.ScaleTo (activeHex, iTween.Hash ("x", 1, "z", 1, "time", 0.5f, "oncompletetarget", g_instance.gameObject, "oncomplete", "CanDoNextMove"));

				CreateSwapHex(posNextMove.x, 0.65f, posNextMove.y);

				_fromSide = false;
				_score = _scorePath = 0;
				_scoreCounter = 1;
		GUI_Score.text = "Score 0";
		GUI_Path.text = "Best " + _bestScore;
		StopGame = false;
		CanUpdate = true;

		// Only Start sets FirstTimeEverStart, so the help appears on every StartGame during the
		// first session.
		if (FirstTimeEverStart) {
						GuiController.ShowHelp();
		}
	}

	//обновление Fps на экран
	private void FpsUpdate()
	{
			// Counts frames until the wall-clock second changes and then shows the count, so the
			// first reading may cover part of a second.
			_counterFPS ++;
			if (_prevTimeFPS.Second != DateTime.Now.Second) {
					GUI_FPS.text = "FPS "  + _counterFPS;
					_counterFPS = 0;
					_prevTimeFPS = DateTime.Now;
			}
	}

	//Обновление игры
	private void Update () {
		if (CanUpdate) {
			CheckKeys();
		}
		// The FPS readout keeps updating while input is off.
		FpsUpdate ();
	}

	//Вращение хексагона по часовой стрелке
	public static void TurnHexCW()
	{
		GuiController.soundSource.PlayOneShot (RotateSound, GuiController.soundBar / 10);
		_stageObjectsInfo[_curHexagon].TurnCW();
	}

	//Вращение хексагона против часовой стрелки
	public static void TurnHexCCW()
	{
		GuiController.soundSource.PlayOneShot (RotateSound, GuiController.soundBar / 10);
		_stageObjectsInfo[_curHexagon].TurnCCW();
	}

	//Проверка зажата ли кнопка вправо
	private void TurnCW()
	{
		// The first press rotates at once and records the time for the repeat check below.
		if (!_keyDownRight) {
						_keyDownRight = true;
						_prevTime = DateTime.Now;
						TurnHexCW ();
				}
				// Holding the key repeats the rotation every 400 ms.
				if (_prevTime.AddMilliseconds (400) < DateTime.Now) {
						TurnHexCW ();
						_prevTime = DateTime.Now;
				}
	}

	//Проверка зажата ли кнопка влево
	private void TurnCCW()
	{
				// Same press-and-repeat pattern as TurnCW, in the other direction.
				if (!_keyDownLeft) {
						_keyDownLeft = true;
						_prevTime = DateTime.Now;
						TurnHexCCW ();
				}
				if (_prevTime.AddMilliseconds (400) < DateTime.Now) {
						TurnHexCCW ();
						_prevTime = DateTime.Now;
				}
	}

	//Проверка зажата ли кнопка для следующего шага
	private void NextMove()
	{
		// The first press clears canDoNextMove, so the 1000 ms repeat can only fire after a later
		// tween has called CanDoNextMove while the key is still held.
		if (this.canDoNextMove && MenuController.GetInstance().CanMakeNextMove()) {
						if (!_keyDownSpace) {
								_keyDownSpace = true;
								_prevTime = DateTime.Now;
								pandaliciousCreated = false;
								MakeNextMove (_curHexagon, true);
								this.canDoNextMove = false;
						}
						if (_prevTime.AddMilliseconds (1000) < DateTime.Now) {
								pandaliciousCreated = false;
								MakeNextMove (_curHexagon, true);
								_prevTime = DateTime.Now;
						}
				}
	}

	/// <summary>
	/// Invoked by name through iTween's oncomplete message.
	/// </summary>
	private void CanDoNextMove()
	{
		this.canDoNextMove = true; 
	}

	//Проверка зажата ли кнопка для первоздания хексагона
	private void Swap()
	{
				if (!_keyDownTab) {
						_keyDownTab = true;
						_prevTime = DateTime.Now;
						MainController.SwapHexagon ();
				}
				// CheckKeys skips Swap while StopGame is set, so a held Tab acts again only after
				// OnSwapCompleted. By then more than 600 ms have passed, so it fires immediately.
				if (_prevTime.AddMilliseconds (600) < DateTime.Now) {
						MainController.SwapHexagon ();
						_prevTime = DateTime.Now;
					}
	}

	//Проверка зажаты ли клавиши
	private void CheckKeys()
	{
				if (!StopGame) {
					
					if(Input.touchCount == 1 )
					{
						// Only a single touch that has just ended is handled, and the ray reaches
						// at most 100 units.
						if (Input.GetTouch (0).phase == TouchPhase.Ended){
							Vector3 touchPos = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
							Ray ray = Camera.main.ScreenPointToRay(touchPos);
							RaycastHit hitInfo;
							
							if (Physics.Raycast(ray, out hitInfo, 100.0f))
							{
								// The tapped object must be the current hexagon; a tap anywhere
								// else clears _keyDownSpace.
								if(_stageObjectsInfo[_curHexagon].CheckPosition(hitInfo.collider.gameObject.transform.position))
								{
									if(RotatingHex)
									{
										_stageObjectsInfo[_curHexagon].FinishRotation();
									}
									// The Space check below clears _keyDownSpace whenever no key
									// is held, so each tap counts as a fresh press.
									this.NextMove();
								}
								else
								{
									_keyDownSpace = false;
								}
							}
						}
					}

					if (Input.GetKey (KeyCode.RightArrow) || Input.GetKey (KeyCode.UpArrow)) {	TurnCW (); } else { _keyDownRight = false; }
					if (Input.GetKey (KeyCode.LeftArrow) || Input.GetKey (KeyCode.DownArrow)) {	TurnCCW (); } else { _keyDownLeft = false; }
					// Space and Return wait until the rotation ends, while taps and Tab finish the
					// rotation at once.
					if ((Input.GetKey (KeyCode.Space) || Input.GetKey (KeyCode.Return)) && !RotatingHex) {	NextMove (); } else { _keyDownSpace = false; }
					if (Input.GetKey (KeyCode.Tab)) 										  { if(RotatingHex) _stageObjectsInfo [_curHexagon].FinishRotation(); Swap (); } else { _keyDownTab = false; }
				}
				// Runs every frame, even while StopGame is set, so rotations complete during swaps
				// and after game over.
				RotatingHex = _stageObjectsInfo[_curHexagon].Rotate();
	}

	/// <summary>
	/// Static so that other scripts can call it; StopGame blocks input until OnSwapCompleted.
	/// </summary>
	public static void SwapHexagon () {
		if (RotatingHex) {
			_stageObjectsInfo[_curHexagon].FinishRotation();
		}
		GuiController.soundSource.PlayOneShot (SwapSound,GuiController.soundBar / 10);
		StopGame = true;
		iTween.ScaleTo (activeHex, iTween.Hash ("x", 0, "z", 0, "time", 0.5f, "oncompletetarget",g_instance.gameObject, "oncomplete", "OnSwapEnded"));
	}

	/// <summary>
	/// Called when the shrink ends: the spare and the current hexagon change places at index
	/// _curHexagon. The scale is reset to one before reparenting, then set to Vector3.up so the
	/// grow tween can run.
	/// </summary>
	private void OnSwapEnded () {

		activeHex.transform.localScale = Vector3.one;
		HexagonInfo temp = _stageObjectsInfo [_curHexagon];
		_stageObjectsInfo [_curHexagon] = _swapHex;
		_stageObjectsInfo [_curHexagon].Activate();
		_stageObjectsInfo [_curHexagon].AddParent (activeHex);

		_swapHex = temp;
		_swapHex.Deactivate ();
		_swapHex.AddParent (toSwapHex);
		activeHex.transform.localScale = Vector3.up;

		iTween.ScaleTo (activeHex, iTween.Hash ("x", 1,"z",1f, "time", 0.5f, "oncompletetarget",g_instance.gameObject,"oncomplete","OnSwapCompleted"));
	}

	private void OnSwapCompleted () {
		// Reopens input once the grow tween finishes.
		StopGame = false;
	}

	
	//Проверка нарисована ли линия в след. хексагоне
	private int CheckNextHexagon(Vector2 pos)
	{

		// Returns 1 and sets _objIndex for a placed hexagon within 1 unit on both axes;
		// neighbouring cells are at least 2.45 apart on some axis, so at most one can match. With
		// an empty list, 0 is returned.
		for (int i = 0; i < _stageObjectsInfo.Count; i++) {
			if (System.Math.Abs(_stageObjectsInfo [i].GetPosition().x - pos.x) < 1) {
				if (System.Math.Abs(_stageObjectsInfo [i].GetPosition().z - pos.y) < 1) {
					_objIndex = i;
					return 1;
				}
			}

			//Проверка не выходим ли за пределы
			if ( System.Math.Abs(pos.x) > 9.0f || System.Math.Abs(pos.y) > 11.0f ||
			    (System.Math.Abs(pos.y) > 6.9f && System.Math.Abs(pos.x) > 6.9f) ||
			    (System.Math.Abs(pos.y) > 8.2f && System.Math.Abs(pos.x) > 4.7f) ||
			    (System.Math.Abs(pos.x) > 2.2f && System.Math.Abs(pos.y) > 9.7f))
			{
				// The thresholds lie just past the outermost cells of the CreateGameRocks grid.
				// Column x = 7.35 ends at z = ±4.2, so the next cell at z = 7.0 exceeds 6.9;
				// column 0 ends at ±8.4, so the next cell at 11.2 exceeds 11.
				return 2;
			}

			//Проверка не вернулись ли полностью в начальную позицию
			if ( System.Math.Abs(pos.y) < 0.1f &&
			    System.Math.Abs(pos.x) < 0.1f && GameMode == "Standart" )
			{
				// The origin is the cell the Standart path starts from.
				return 2;
			}
		}

		return 0;
	}

	//Определить индекс хексагона по координатам
	private int GetCurHexagon(float x, float z)
	{
		Vector3 tmp;
		for (int i = 0; i < _stageObjectsInfo.Count; i++) {
			tmp = _stageObjectsInfo [i].GetPosition();
			if (Mathf.Abs (tmp.x - x) < 0.05f && Mathf.Abs (tmp.z - z) < 0.05f) {
				return i;
			}
		}

		return -1;
	}

	//След. шаг
	private void MakeNextMove (int indexOfHexagon, bool reduceMoveCount) {
		// Only player moves spend a move; the chained recursion passes false.
		if (reduceMoveCount) {
						MenuController.GetInstance ().MakeMove ();
				}

		//печатаем линии
		Vector2 data = _stageObjectsInfo[indexOfHexagon].AddRedLine(_fromWayIn ,_fromSide);
		// On success, data.x is the exit side and a nonzero data.y marks the exit half.
		if (data != Error) {
						//Добавляем счет
						_scorePath ++;
						GuiController.AddScoreAnim (_scoreCounter, posNextMove);
						//подготовка к след. шагу
						_fromWayIn = (byte)data.x;
						_fromSide = Convert.ToBoolean (data.y);
						// GetNextHexagon also sets _fromWayIn to the side by which the path enters
						// the neighbour.
						posNextMove = GetNextHexagon(_fromSide, indexOfHexagon);
						
						switch (CheckNextHexagon (posNextMove)) {
						//Ход ОК. Создаем новый шестиугольник, новый шестиугольник для замены и делаем видимыми
						case 0:
								List <GameObject> tmp;
								// The new hexagon is appended as index _curHexagon + 1, because
								// _curHexagon is the last index.
								tmp = GenerateHexagon (posNextMove.x, 0.65f, posNextMove.y);
								_stageObjectsInfo.Add (new HexagonInfo (CopyWayArray (_hexagonWays [_hexagonWays.Count - 1]), tmp));
								CreateSwapHex (posNextMove.x, 0.65f, posNextMove.y);
								_curHexagon++;
								activeHex.transform.position = _stageObjectsInfo [_curHexagon].GetPosition ();
								_stageObjectsInfo [_curHexagon].AddParent (activeHex);
								//Звук
								GuiController.soundSource.PlayOneShot (nextMoveSound, GuiController.soundBar / 10);
								//анимация появления
								activeHex.transform.localScale = Vector3.up;
								iTween.ScaleTo (activeHex, iTween.Hash ("x", 1, "z", 1, "time", 0.5f, "oncompletetarget", g_instance.gameObject, "oncomplete", "CanDoNextMove"));

								//обработка счетчика очков
								_scoreCounter = 1;
								// The counter is reset first, so a fresh cell scores 1.
								_score += _scoreCounter;
								break;
						//Создаем эффект к нарисованному хексагону и выполняем ход без уменьшения хода
						case 1:
							// Example: a path that re-enters two placed hexagons and then reaches
							// an empty cell scores +2, then +3, then +1, for 6 in total.
							_scoreCounter ++;
							_score += _scoreCounter;
							// The effect delay grows by 0.08 s with each chained hexagon.
							GameObject effect = CreateGameObjectEffect (posNextMove.x, 1.5f, posNextMove.y);
							(effect.GetComponent (typeof(AnimatedTexture)) as AnimatedTexture).waitASeconds = 0.08f * _scoreCounter;
							(effect.GetComponent (typeof(AnimatedTexture)) as AnimatedTexture).thisAudioClip = effectSounds [ran.Next (effectSounds.Length)];
							// The counter passes 4 on the fourth chained hexagon (2, 3, 4, 5).
							if(!pandaliciousCreated && _scoreCounter > 4)
							{
								CreatePandaliciousEffect();
								pandaliciousCreated = true;
								GuiController.PlayFadeIn();
							}
							// Recurses into the re-entered hexagon without spending a move. Each
							// level draws one more line and stops at a fresh cell, at game over,
							// or when AddRedLine returns Error.
							MakeNextMove (_objIndex, false);
									break;
						//Ход неправильный
						case 2:
							_score += _scoreCounter;
							GuiController.soundSource.PlayOneShot(gameEndSound, GuiController.soundBar / 10);
							GuiController.ShowFinalScore(_score);
							CanUpdate = false;
							StopGame = true;
							if(_bestScore < _score){
								_bestScore = _score;
								// Stored as a one-element array, matching what Start reads.
								PlayerPrefsX.SetIntArray("BestScore", new int[] {_bestScore});
							}
							HighscoresManager.Add(_score);
            				break;
						}
				}
				// The score text is refreshed even when no line was drawn.
				GUI_Score.text = "Score "  + _score;
	}

	//Следующий блок
	private Vector2 GetNextHexagon(bool side, int hexagonIndex)
	{
		// Exit sides map to offsets: 0 is +z, 1 is +x+z, 2 is +x−z, 3 is −z, 4 is −x−z and 5 is
		// −x+z. _fromWayIn becomes the opposite side, (s+3)%6. Any other value returns (0,0) and
		// leaves _fromWayIn unchanged.
		Vector3 cur = _stageObjectsInfo [hexagonIndex].GetPosition();
		Vector2 next = Vector2.zero;
		switch (_fromWayIn) {

			case 0: {
					_fromWayIn = 3;
					next.x = cur.x;
					next.y = cur.z + offsetZ;
					break;
			}			
			case 1:{
					_fromWayIn = 4;
					next.x = cur.x + offsetX /2;
					next.y = cur.z + offsetZ / 2;
					break;
			}
			case 2: {
					_fromWayIn = 5;
					next.x = cur.x + offsetX / 2;
					next.y = cur.z - offsetZ / 2;
					break;
			}				
			case 3:{
					_fromWayIn = 0;
					next.x = cur.x;
					next.y = cur.z - offsetZ;
					break;
			}				
			case 4:{
					_fromWayIn = 1;
					next.x = cur.x - offsetX /2;
					next.y = cur.z - offsetZ / 2;
					break;
			}				
			case 5:{
					_fromWayIn = 2;
					next.x = cur.x - offsetX / 2;
					next.y = cur.z + offsetZ / 2;
					break;
			}				
			default:
					break;
		}

		return next;
	}

	//Копирует линии хексагона в другой массив
	private WayLine[] CopyWayArray (WayLine[] arr) {
		// Six entries, one per way when all twelve slots are paired; a shorter input leaves
		// trailing nulls.
		WayLine[] res = new WayLine[6];
		for (int i = 0; i < arr.Length; i++) {
			res[i] = arr[i].Copy();
		}
		return res;
	}
	//Собираем все вместе и заполняем игровыми данными
	public GameObject CreateGameObject(float x, float y, float z, int textureId)
	{
		// textureId indexes planeTrues; GenerateHexagon passes the template index.
		GameObject b = Instantiate (planeTrues [textureId]) as GameObject;
		b.renderer.material = this.wayMaterialPref;
		b.transform.localScale = hexagonScale;
		b.transform.position = new Vector3(x,y,z);

		return b;
	}

	public GameObject CreateGameObjectEffect(float x, float y, float z)
	{
		GameObject b = Instantiate (planeToAnimate) as GameObject;
		b.renderer.material = this.effectMat;
		b.transform.localScale = effectScale;
		b.transform.position = new Vector3(x,y,z);
		// AnimatedTexture is added here so that MakeNextMove can set its delay and clip.
		b.AddComponent(typeof(AnimatedTexture));
		
		return b;
	}

	public GameObject CreatePandaliciousEffect()
	{
		GameObject b = Instantiate (pandaliciousGo) as GameObject;
		// Placed high above the board at (0,7,0) and turned -90° about x.
		b.transform.position = new Vector3 (0, 7, 0);
		b.AddComponent (typeof(PandaliciousScript));
		b.transform.Rotate (-90, 0, 0);

		return b;

	}
}
