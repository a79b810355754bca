/*
 * Sets up and runs a catching game on top of the camera, driven by JSON settings and a downloaded
 * asset bundle. LoadRedPacketData reads duration, cash, ratio, count and cash type into fields and
 * sends an authorization request to RedPacketPlugin. LoadGame downloads the bundle, keeps its
 * prefabs, and then BeginGame builds the scene and hands the stored settings to
 * MainController.setData. After that, game events raised through EventManager are passed on to
 * RedPacketPlugin. A pause asked for before the game exists is kept in tempPause and applied when
 * the "beginGame" event fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 红包游戏控制
/// </summary>
public class GameController : MonoBehaviour
{
	private GameObject circleObject;
	private GameObject mainObj;
	private GameObject zhezhaoObj;
	private CircleController circleCon;
	private MainController mainCon;
	private float time;
	private float money;
	private float percent;

	private int count;
	private bool isRandom;
	public bool isLoadOk;

	//json发包数据缓存
	private JsonData rpData;

	//是否已经加载过游戏
	private bool isBegin;
	private WWW loadW;

	void Start()
	{
	}

	/// <summary>
	/// 加载红包天女散花数据
	/// </summary>
	/// <param name="redPacketData"></param>
	public void LoadRedPacketData(JsonData redPacketData)
	{
		if (redPacketData != null) {
			// In this mode the data is only forwarded, so no settings are stored and no game is
			// prepared.
			if (MyISARUnity.themeMode == ThemeMode.UnAR_MODE) {
				RedPacketPlugin.RedPacketAuthorizationRequest (redPacketData.ToJson ());
				return;
			}
			rpData = redPacketData;

            // LitJson's explicit casts need the matching stored type, so each number is checked
            // with IsInt before it is cast as int or double.
            if (rpData["hb_game_duration"].IsInt){
				int hb_game_duration = (int)rpData["hb_game_duration"];
				this.time = hb_game_duration;
			}
            else{
				double hb_game_duration = (double)rpData ["hb_game_duration"];
				this.time = (float)hb_game_duration;
               
            }
			
            if (rpData["hb_total_cash"].IsInt){
				int hb_total_cash = (int)rpData["hb_total_cash"];
				this.money = hb_total_cash;
			}
			else{
				double hb_total_cash = (double)rpData ["hb_total_cash"];
				this.money = (float)hb_total_cash;
			}
			
			
            if (rpData["hb_ratio"].IsInt){
				int hb_ratio = (int)rpData["hb_ratio"];
				// Maps the ratio to a size factor: ratio 0 gives 0.8, 1 gives 0.6 and 2 gives 0.4;
				// MainController uses it to scale speed and circle size.
				this.percent = 0.8f - hb_ratio * 0.2f;
			}
			else{
				double hb_ratio = (double)rpData ["hb_ratio"];
				this.percent = 0.8f - (float)hb_ratio * 0.2f;
			}

			// This key is optional; when it is missing, count keeps its previous value, which is 0
			// on a fresh object.
			if(rpData.EnsureDictionary().Contains("hb_count_once_game") && rpData["hb_count_once_game"].IsInt){
				int hb_count_once_game = (int)rpData["hb_count_once_game"];
				this.count = hb_count_once_game;
			}

			// This key is required and must be an int; 1 selects random amounts, and any other
			// value selects an even split.
			int hb_cash_type = (int)rpData["hb_cash_type"];
			this.isRandom = hb_cash_type == 1 ? true : false;

			PrepareGame (this.time, this.money, this.percent, this.count, this.isRandom);
			RedPacketPlugin.RedPacketAuthorizationRequest(rpData.ToJson());
		}
	}

	void Update()
	{

	}

	/// <summary>
	/// 准备游戏
	/// </summary>
	/// <param name="_time">Time.</param>
	/// <param name="_money">Money.</param>
	/// <param name="_percent">Percent.</param>
	/// <param name="_isRandom">If set to <c>true</c> is random.</param>
	public void PrepareGame(float _time,float _money,float _percent,int _count,bool _isRandom = true){
		// Only tears down a running game and stores the settings; nothing is built until
		// BeginGame.
		if (isBegin) {
			//已经初始化过游戏
			DestroyGame ();
		}
		this.time = _time;
		this.money = _money;
		this.percent = _percent;
		this.isRandom = _isRandom;
		this.count = _count;
	}

	/// <summary>
	/// 加载游戏和相关素材
	/// </summary>
	public void LoadGame(string assetUrl){
		
		if (!string.IsNullOrEmpty (assetUrl)) {
			StartCoroutine (loadPrefad(assetUrl));
		}
	}

	/// <summary>
	/// Activates this object, then waits for the download; on error nothing new is loaded and only
	/// the check at the end decides whether a game starts.
	/// </summary>
	IEnumerator loadPrefad(string url){
		this.loadW = new WWW (url);
		this.gameObject.SetActive (true);

		yield return loadW;

		if (!string.IsNullOrEmpty (loadW.error)) {
			loadW.Dispose ();
			loadW = null;
		} else {
			// BeginGame replaces the prefab references with scene instances, so any running game
			// is destroyed before the fields are overwritten.
			if (isBegin) {
				DestroyGame ();
			}
			AssetBundle bundle = loadW.assetBundle;
			if (bundle.Contains ("CirclePrefad")) {
				circleObject = bundle.LoadAsset<GameObject> ("CirclePrefad");
			}
			if (bundle.Contains ("GoldGamePrefad")) {
				mainObj = bundle.LoadAsset<GameObject> ("GoldGamePrefad");
			}
			if (bundle.Contains ("zhezhaoObj")) {
				zhezhaoObj = bundle.LoadAsset<GameObject> ("zhezhaoObj");
			}
			// Passing false frees the bundle but keeps the prefabs already loaded from it usable.
			bundle.Unload (false);
			loadW.Dispose ();
			loadW = null;
		}

		// The overlay prefab is optional; the circle and main prefabs are both required to start.
		if (circleObject != null && mainObj != null) {
			isLoadOk = true;

			BeginGame ();
		}

	}

	/// <summary>
	/// 是否暂停游戏
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	public void PauseRedPacket(string pause){
		// Any string containing "true" pauses; anything else resumes. isManualPause is kept so
		// that OnApplicationPause does not resume a game the user paused.
		if (pause.Contains ("true")) {
			PauseGame (true);
			isManualPause = true;
		} else {
			isManualPause = false;
			PauseGame (false);
		}
	}

	/// <summary>
	/// 暂停游戏，如果microAR不走ar模式，不会创建游戏。在创建游戏之前先进行游戏暂停，作为判断条件，创建游戏后自动取消暂停的状态
	/// </summary>
	/// <param name="isPause">If set to <c>true</c> is pause.</param>
	private bool tempPause;
	private bool isManualPause;
	/// <summary>
	/// Before BeginGame only tempPause is recorded. After it, the pause goes to
	/// MainController.IsPause, and resuming also clears tempPause.
	/// </summary>
	public void PauseGame(bool isPause){
		if (!isBegin) {
			tempPause = isPause;
			return;
		}
		if (!isPause) {
			tempPause = isPause;
			mainCon.IsPause = isPause;
		}else{
			mainCon.IsPause = isPause;
		}
	}


	/// <summary>
	/// 销毁游戏
	/// </summary>
	public void DestroyGame(){
		// While a game runs these fields hold scene instances, not prefabs, so destroying them
		// removes the game and a later BeginGame needs a fresh load.
		if (isBegin) {
			DestroyObject (circleObject);
			DestroyObject (mainObj);
			circleObject = null;
			mainObj = null;
			DestroyObject (zhezhaoObj);
			zhezhaoObj = null;
			removeEvent ();

			this.gameObject.GetComponent<Renderer>().enabled = true;
		}
		// Flags are reset even when no game ran, so isLoadOk must be set again by a new load.
		isBegin = false;
		isLoadOk = false;
		tempPause = false;


	}


	/// <summary>
	/// 开始游戏
	/// </summary>
	public void BeginGame(){
        // Re-applies the stored settings through PrepareGame, which also destroys a running game.
        if (isBegin)
        {
            //已经初始化过游戏
            PrepareGame(this.time, this.money, this.percent, this.count, this.isRandom);
        }else if (!isLoadOk){
            PrepareGame(this.time, this.money, this.percent, this.count, this.isRandom);
        }

		// From here on circleObject holds the instance, which DestroyGame later destroys.
		circleObject = GameObject.Instantiate(circleObject);
        Vector3 eulerAngles = Camera.main.transform.eulerAngles;
        // The camera is turned to a fixed pose while parenting so that the child gets the same
        // local rotation whatever the camera's real pose; the pose is restored afterwards.
        Camera.main.transform.eulerAngles = new Vector3(90, 0, 0);
        circleObject.transform.SetParent (Camera.main.transform);
		circleObject.transform.localPosition = new Vector3 (0, 0, 52);
        Camera.main.transform.eulerAngles = eulerAngles;

        mainObj = GameObject.Instantiate(mainObj);
		mainObj.transform.position = Vector3.zero;

		circleCon = circleObject.GetComponent<CircleController> ();
		mainCon = mainObj.GetComponent<MainController> ();

		GameObject circle = circleObject.GetComponentInChildren<CircleController> ().gameObject;
		// The circle must be assigned before setData, because setData scales it through its
		// CircleController.
		mainCon.circle = circle;
		mainCon.setData (this.time, this.money, this.percent,this.count, this.isRandom);
        
		if (zhezhaoObj != null) {
		zhezhaoObj = GameObject.Instantiate(zhezhaoObj);
        eulerAngles = Camera.main.transform.eulerAngles;
        Camera.main.transform.eulerAngles = new Vector3(90, 0, 0);
        zhezhaoObj.transform.SetParent(Camera.main.transform);
        zhezhaoObj.transform.localPosition = new Vector3(0, 0, 80);
        Camera.main.transform.eulerAngles = eulerAngles;
        // The overlay stays hidden until the "beginGame" event shows it.
        zhezhaoObj.SetActive (false);
		}

		registerEvent ();
		// From now on PauseGame goes to mainCon instead of only storing tempPause.
		isBegin = true;

		// This object's own renderer stays hidden while the game runs; DestroyGame turns it back
		// on.
		this.gameObject.GetComponent<Renderer>().enabled = false;
	}

	public void PauseSound(bool isPause){
		if (mainObj != null) {
			mainObj.GetComponent<MainController> ().PauseSound (isPause);
		}

		if (circleObject != null) {
			Sound.Single.isPauseSound = isPause;
		}
	}

	//***************************	获取数据	***************************
	public float Score{
		// These properties read the controllers created in BeginGame and are only usable after it.
		get{ return circleCon.score; }
	}
	public int HongbaoCount{
		get{ return circleCon.hongbaoCount; }
	}
	public int TotalHongBao{
		get{ return mainCon.HongbaoTotalCount; }
	}

	//***************************	事件处理	***************************
	private void registerEvent(){
		// These names must match the strings MainController dispatches, such as "beginGame",
		// "updateTime" and "breakLastCount".
		EventManager.Single.addEvent ("beginGame", _beginGameHandler);
		EventManager.Single.addEvent ("endGame", _endGameHandler);
		EventManager.Single.addEvent ("updateTime", _updateTimeHandler);
		EventManager.Single.addEvent ("collisonCircle", _collisonCircleHandler);
		EventManager.Single.addEvent ("pauseGame", _pauseGameHandler);
		EventManager.Single.addEvent ("breakLastCount", _lastCountHandler);
		EventManager.Single.addEvent ("cicleState",_circleStateHandler);
	}

	private void removeEvent(){
		// Handlers are removed by event name.
		EventManager.Single.removeEvent ("beginGame");
		EventManager.Single.removeEvent ("endGame");
		EventManager.Single.removeEvent ("updateTime");
		EventManager.Single.removeEvent ("collisonCircle");
		EventManager.Single.removeEvent ("pauseGame");
		EventManager.Single.removeEvent ("breakLastCount");
		EventManager.Single.removeEvent("cicleState");
	}
	private void _beginGameHandler(object obj = null){
		if (zhezhaoObj != null) {
			zhezhaoObj.SetActive (true);
		}
		RedPacketPlugin.RedPacketStarted ();
		// A pause asked for before the game existed is applied once the countdown ends, and the
		// theme is hidden as well.
		if(tempPause){
			PauseGame (tempPause);

			var manager = GameObject.FindObjectOfType<ISARManager> ();
			if (manager != null) {
				manager.ThemeHidden ("true");
			}

			tempPause = false;
		}
	}
	private void _endGameHandler(object obj = null){
		RedPacketPlugin.RedPacketEnded ();
	}
	private void _updateTimeHandler(object obj = null){
		// The payload is the whole number of seconds elapsed, sent by MainController.Update.
		int time = (int)obj;
		RedPacketPlugin.RedPacketTimeUpdate (time);
	}
	private void _collisonCircleHandler(object obj = null){
		// The payload is the caught Gold, whose type and money are reported.
		Gold gold = (Gold)obj;
		RedPacketPlugin.RedPacketCatchedSomething(gold.type,gold.money);
	}
	private void _pauseGameHandler(object obj = null){
		bool isPause = (bool)obj;
	}
	private void _lastCountHandler(object obj = null){
		// The payload is the number of rounds left during the last three rounds: 2, 1 and then 0.
		int lastCount = (int)obj;
		RedPacketPlugin.RedPacketLastThreeTimes (lastCount);
	}
	private void _circleStateHandler(object obj = null){
		int state = (int)obj;
		RedPacketPlugin.RedPacketCatchStatus (state);
	}

	//加载进度条
	private void _loadProgress(){
		float progress = this.progress;
	}

	private float progress;


	void OnApplicationPause(bool pause)
	{
		// When the app resumes, a manual pause is kept; sound follows only the app state.
		PauseGame (pause || isManualPause);
		PauseSound(pause);

	}

	void OnDestroy()
	{
		DestroyGame ();
	}
}
