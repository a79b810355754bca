/*
 * Runs one game round set. setData stores the settings, works out the number of spawn rounds,
 * splits the money items into front and last portions, builds the per-item amount array, and
 * starts the countdown in beginGame. After three countdown effects, addRectFrameHandler starts an
 * addRect round every gapTime seconds until curTime reaches totalTime. Update advances time and
 * moves items through flyCube, which recycles items that have flown off into tempModelList for
 * reuse. Progress is reported through EventManager as "beginGame", "updateTime", "breakLastCount",
 * "pauseGame" and "endGame".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainController : MonoBehaviour {

    public GameObject liziEffect;
    public GameObject yanhuaEffect;

    public List<GameObject> modelList = new List<GameObject>();
    public List<GameObject> effectList = new List<GameObject>();

	public Text timeTxt;
	public float totalTime = 30f;
	public GameObject circle;

	public bool isPause;
	private List<GameObject> cubeList = new List<GameObject>();
	private int total = 8;
	private float gapTime = 3f;
	private float speed = 35f;
	private float offset = 1f;
	private float percent = 0.8f;

	private float totalMoney = 20f;
	private float onceMoney;
	private float curTime = 0f;
	private float[] moneyGold;

	/// <summary>
	/// Equals the money item count given to setData; only valid after setData.
	/// </summary>
	public int HongbaoTotalCount{
		get{ return moneyGold.Length; }
	}

	private int totalCount;
	private int moneyCount;
	private int onceMoneyCount;
	private int curGoldIndex = 0;
	private int frame = 0;
	private bool isRandom = true;

	private List<GameObject> tempModelList = new List<GameObject> ();

	/// <summary>
	/// Acts only on a change, hiding items and effects while paused. Writing the field directly, as
	/// flyCube does, skips this and sends no event.
	/// </summary>
	public bool IsPause{
		get{ return isPause;}
		set{ 
			if(isPause != value){
				isPause = value;
				for (int i = cubeList.Count - 1; i >= 0; i--) {
					GameObject obj = cubeList [i];
					if (obj != null) {
						obj.SetActive (!value);
					}
				}

				yanhuaEffect.SetActive (!value);
				liziEffect.SetActive (!value);
				EventManager.Single.dispatcherEvent ("pauseGame", value);
			}
		}
	}


	void flyCube(){
		// Walks backwards so that RemoveAt does not skip entries; items grow by 0.5% per frame and
		// are pooled once above y 1200.
		for (int i = cubeList.Count - 1; i >= 0; i--) {
			GameObject obj = cubeList [i];
			if (obj == null) {
				cubeList.RemoveAt (i);
				continue;
			}
			Vector3 moveDir = obj.GetComponent<Gold> ().moveDir;
			float moveSpeed = obj.GetComponent<Gold> ().moveSpeed;
			obj.transform.Translate (moveDir * Time.deltaTime * moveSpeed, Space.World);
			obj.transform.localScale *= 1.005f;

			if (obj.transform.position.y > 1200) {
				cubeList.RemoveAt (i);
				tempModelList.Add (obj);
				obj.SetActive (false);
			}
		}
		// Setting isPause stops Update, so "endGame" is sent once, after time is up and every item
		// has left.
		if (cubeList.Count == 0 && curTime >= totalTime) {
			EventManager.Single.dispatcherEvent ("endGame",null);
			isPause = true;
		}
	}

	/// <summary>
	/// Request 0 returns a pooled type 1 item, 1 returns type 0, and 2 returns type 2; null means
	/// the caller must instantiate.
	/// </summary>
	GameObject getTempModel(int val){
		for (int i = 0; i < tempModelList.Count; i++) {
			GameObject obj = tempModelList [i];
			int type = obj.GetComponent<Gold> ().type;
			if (val == 0 && type == 1) {
				tempModelList.RemoveAt (i);
				return obj;
			} else if (val == 1 && type == 0) {
				tempModelList.RemoveAt (i);
				return obj;
			} else if (val == 2 && type == 2) {
				tempModelList.RemoveAt (i);
				return obj;
			}
		}
		return null;
	}

	IEnumerator addRect() {
		// One spawn round; a paused call does nothing and does not use up a round.
		if (frame < totalCount && !isPause) {
			frame++;
			int count = 0;
			float onceTotalMoney = 0;
			int tempTotal = 0;
			int tempOnceMoneyCount = 0;
            // Before the last three rounds the money count is drawn from onceMoneyCount/3 up to
            // onceMoneyCount+1 and taken from frontMoneyCount only if some stays left; a round
            // with no money gets exactly one other item, and otherwise 0 to 3 others are added.
            if (totalCount - frame >= 3){
                tempOnceMoneyCount = UnityEngine.Random.Range(onceMoneyCount / 3, onceMoneyCount + 2);
                if (frontMoneyCount - tempOnceMoneyCount > 0) {
                    frontMoneyCount -= tempOnceMoneyCount;
					tempTotal += tempOnceMoneyCount;
				} else {
					tempOnceMoneyCount = 0;
				}
                if(tempOnceMoneyCount == 0)
                {
                    total = 1;
                    tempTotal += total;
                }else
                {
                    total = UnityEngine.Random.Range(0, 4);
                    tempTotal += total;
                }
            }
            else {
                EventManager.Single.dispatcherEvent("breakLastCount", totalCount - frame);
                if (frontMoneyCount > 0) {
                    // In the last three rounds the leftover front items join lastMoneyCount, which
                    // is split into thirds once: 10 gives 3 and 3, then the final round takes the
                    // remaining 4.
                    lastMoneyCount += frontMoneyCount;
                    frontMoneyCount = 0;
                }
                if (lastAddCount == 0)
                {
                    lastAddCount = (int)Mathf.Floor(lastMoneyCount / 3);
                }
                total = 0;
                if (frame != totalCount)
                {
                    lastMoneyCount -= lastAddCount;
                    tempOnceMoneyCount = lastAddCount;
                    tempTotal = total + tempOnceMoneyCount;
                }else
                {
                    tempOnceMoneyCount = lastMoneyCount;
                    tempTotal = total + lastMoneyCount;
                    lastMoneyCount = 0;
                }
                total = UnityEngine.Random.Range(0, 4);
                tempTotal += total;
            }

			for (int i = 0; i < tempTotal; i++) {
				count++;
                GameObject _object;
                // The first tempOnceMoneyCount items are money items, each taking the next
                // moneyGold entry; the rest are type 2.
                if (count <= tempOnceMoneyCount){
                    _object = getTempModel(0);
                    if (_object == null){
                        _object = GameObject.Instantiate(modelList[0]);
                    }
                }
                else{
                    _object = getTempModel(2);
                    if (_object == null){
                        _object = GameObject.Instantiate(modelList[2]);
                    }
                }
                
				_object.SetActive (true);
				_object.transform.localPosition = new Vector3 (UnityEngine.Random.Range(-40f, 40f),20,UnityEngine.Random.Range(-40f,40f));
				_object.transform.SetParent (this.transform);
				cubeList.Add (_object);
				// Mostly upward, with a small random sideways drift that setData widens along with
				// speed.
				_object.GetComponent<Gold>().moveDir = new Vector3(offset * UnityEngine.Random.Range(-0.1f,0.1f), 1, offset * UnityEngine.Random.Range(-0.1f,0.1f));
				_object.GetComponent<Gold>().moveSpeed = speed * (UnityEngine.Random.Range(3f,5f));
                if (count <= tempOnceMoneyCount){
					_object.GetComponent<Gold>().type = 1;
					float val = moneyGold [curGoldIndex];
					_object.GetComponent<Gold>().money = val;
					testTotalMoney += val;
					onceTotalMoney += val;
					curGoldIndex++;
				} else {
					_object.GetComponent<Gold>().type = 2;
				}

				_object.SetActive (!IsPause);
				float randomTime = UnityEngine.Random.Range(0f, 1f);
                // Outside the last three rounds, 80% of spawns are followed by a short wait, which
                // is shorter for rounds of 10 or more items; the last rounds spawn at once.
                if (randomTime >= 0.2f && totalCount - frame >= 3){
					if (tempTotal < 10) {
						yield return new WaitForSeconds (UnityEngine.Random.Range (0.1f, 0.2f));
					} else {
						yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.1f));
					}
				}
			}
		}
	}

	float testTotalMoney = 0f;

	/// <summary>
	/// Each round runs as its own coroutine, so rounds can overlap; curTime only advances while not
	/// paused.
	/// </summary>
	IEnumerator addRectFrameHandler() {

		while (true) {
			if (curTime >= totalTime) {
				break;
			}
			StartCoroutine (addRect ());
			yield return new WaitForSeconds (gapTime);
		}
	}

	public void setData(float _time, float _money,float _percent,int countMoney,bool isRandom = true){
		this.totalTime = _time;
		this.totalMoney = _money;
		this.isRandom = isRandom;
		// With percent 0.6 the factor is 1.4, so speed 35 becomes 49.
		this.speed *= (1 + (1 - _percent));
		circle.GetComponent<CircleController> ().setScale (_percent);
		offset *=  (1 + (1 - _percent));
		percent = 0.5f + _percent / 2;
		// With 30 s and a gap of 3, there are 10 rounds; 25 money items give onceMoneyCount 2,
		// lastMoneyCount max(5+2, 3) = 7 and frontMoneyCount 18.
		totalCount = Mathf.FloorToInt(totalTime / gapTime);
		moneyCount = countMoney;
		onceMoneyCount = Mathf.FloorToInt(moneyCount / totalCount);

        if (onceMoneyCount < 1){
            lastMoneyCount = Math.Min(3, moneyCount);
        }else
        {
            lastMoneyCount = Math.Max(moneyCount % totalCount + onceMoneyCount, 3);
        }
        frontMoneyCount = moneyCount - lastMoneyCount;
        if (isRandom) {
			// Each amount is capped at twice the average: 20 over 25 items gives a cap of 1.6.
			float[] arr = getRandomMoneyArr (totalMoney, moneyCount, totalMoney * 2 / moneyCount);
			this.moneyGold = randomArr (arr);
		} else {
			this.moneyGold = getMoneyAverageArr (totalMoney, moneyCount, totalMoney * 2 / moneyCount);
		}

		StartCoroutine (beginGame());

        liziEffect.SetActive(false);
	}
    int frontMoneyCount;
    int intTime;
    private void Start() {
        // The prefab reference is replaced by a hidden instance placed beside this object under
        // its parent.
        yanhuaEffect = GameObject.Instantiate(yanhuaEffect);
        yanhuaEffect.SetActive(false);
        yanhuaEffect.transform.eulerAngles = new Vector3(270, 0, 0);
        yanhuaEffect.transform.SetParent(this.transform.parent);
    }

	private bool isPrepareOk;
	private int lastMoneyCount;
	/// <summary>
	/// Shows effectList 0 to 2 one per second, 200 units in front of the camera; the background
	/// effects turn on after the second one unless the game is paused.
	/// </summary>
	IEnumerator beginGame(){
		int val = 0;
		while (true) {
			GameObject obj = GameObject.Instantiate (effectList [val]);
            obj.SetActive(true);
            obj.transform.SetParent(Camera.main.transform);
            obj.transform.localPosition = new Vector3(0, 0, 200f);
            GameObject.Destroy(obj, 3f);
			yield return new WaitForSeconds (1f);
			val++;
			if (val >= 3) {
				break;
			} else if (val == 2 && !IsPause) {
				yanhuaEffect.SetActive (true);
				liziEffect.SetActive (true);
			}

		}

		isPrepareOk = true;
		StartCoroutine (addRectFrameHandler ());
		// GameController's handler shows the overlay and applies any early pause.
		EventManager.Single.dispatcherEvent ("beginGame", null);
	}
	int curTotal = 0;
	int curIndex = 0;
	// Update is called once per frame
	void Update () {
		if (!isPrepareOk) {
			return;
		}
		if (IsPause) {
			return;
		}

		flyCube ();
		if (curTime < totalTime) {
			curTime += Time.deltaTime;
		} else {
			curTime = totalTime;
		}
		// "updateTime" is sent only when the whole second changes.
		if (intTime != Mathf.FloorToInt(curTime)) {
			intTime = Mathf.FloorToInt(curTime);
			EventManager.Single.dispatcherEvent ("updateTime", intTime);
		}

		if (timeTxt != null) {
			timeTxt.text = "time:" + curTime.ToString ("f2");
		}
	}

	private int addCount = 0;
	private int lastAddCount = 0;

	private float[] getMoneyAverageArr(float total,int count,float max,float min = 0.01f){
		float[] arr = new float[count];

		float average = total / count;
		// The average is rounded to two decimals, and the last entry takes whatever remains: 10
		// over 3 gives about 3.33, 3.33, 3.34.
		average = float.Parse(average.ToString("#.00"));
		for (int i = 0; i < arr.Length; i++) {
			if (i == arr.Length - 1) {
				arr [i] = total;
				continue;
			}
			if (total - average > 0) {
				arr [i] = average;
				total -= average;
			} else {
				arr [i] = 0;
			}
		}
		return arr;
	}

	private float[] getRandomMoneyArr(float total,int count,float max,float min = 0.01f){
		float[] arr = new float[count];

		// Works in cents: each slot is random between min and max, placed above or below the
		// average and halved past 80% of max. Later slots borrow one cent from the largest, loops
		// then nudge slots one cent at a time until the sum fits, and any leftover goes to a
		// single slot.
		total *= 100;
		int average = (int)total / count;
		min *= 100;
		max *= 100;
		for (int i = 0; i < arr.Length; i++) {
				if(total < 0){
					int index1 = getMaxIndex (arr);
					if (arr [index1] - 1 >= 1 && arr[index1] + total > 1 ) {
						arr [index1] = arr [index1] - 1;
						arr [i] = 1;
						continue;
					}else{
						arr [i] = 0;
						continue;
					}
				}
				int randomAmount = (int)UnityEngine.Random.Range (min, max);
				if (randomAmount > average) {
					int amount = (int)min + randomAmount;
					if (amount > max * 0.8f) {
						amount /= 2;
					}
					arr [i] = amount;
					total -= amount;
				} else {
					int amount = (int)max - randomAmount;
					arr [i] = amount;
					total -= amount;
				}
		}
		while (total > 0) {
			bool isContinue = false;
			for (int i = 0; i < arr.Length; i++) {
				if (total > 0 && arr[i] + 1 < max) {
					arr [i]++;
					total--;
					isContinue = true;
					if (total <= 0) {
						break;
					}
				}
			}
			if (!isContinue) {
				break;
			}
		}
		while (total < 0) {
			bool isContinue = false;
			for (int i = 0; i < arr.Length; i++) {
				if (total < 0 && arr [i] - 1 > min) {
					arr [i] = arr [i] - 1;
					total++;
					isContinue = true;
					if (arr [i] < 1) {
						arr [i] = 0;
						total += arr [i];
					}
					if (total >= 0) {
						break;
					}
				}
			}
			if (!isContinue) {
				break;
			}
		}

		if (total > 0) {
			arr [0] += total;
			total = 0;
		}


		if (total < 0) {
			int index = getMaxIndex (arr);
			arr [index] += total;
		}

		for (int i = 0; i < arr.Length; i++) {
			arr [i] = arr[i] / 100;
		}
		return arr;
	}

	private int getMaxIndex(float[] arr){
		// Starts from entry 0 and skips entries under 0.01; ties keep the earliest index.
		float max = arr [0];
		int r = 0;
		for (int i = 1; i < arr.Length; i++) {
			if (arr [i] < 0.01) {
				continue;
			}
			if(max < arr[i]){
				r = i;
				max = arr [i];
			}
		}
		return r;
	}

	private float[] randomArr(float[] arr){
		// Shuffles by repeatedly taking a random remaining element, so the amounts stay the same
		// and only their order changes.
		float[] r = new float[arr.Length];
		List<float> list = new List<float> ();
		for (int i = 0; i < arr.Length; i++) {
			list.Add (arr [i]);
		}
		int val = 0;
		while (list.Count > 0) {
			int index = UnityEngine.Random.Range (0, list.Count);

			r [val] = list [index];
			val++;
			list.RemoveAt (index);
		}

		return r;
	}

	void OnDestroy(){
		StopCoroutine (addRectFrameHandler ());

		// Destroys both active and pooled items, plus the effects.
		for (int i = cubeList.Count - 1; i >= 0; i--) {
			GameObject obj = cubeList [i];
			if (obj == null) {
				cubeList.RemoveAt (i);
				continue;
			}
			GameObject.Destroy (obj);
			cubeList.RemoveAt (i);
		}

		for (int i = tempModelList.Count - 1; i >= 0; i--) {
			GameObject.Destroy (tempModelList [i]);
			tempModelList.RemoveAt (i);
		}
		GameObject.Destroy (liziEffect);
        GameObject.Destroy(yanhuaEffect);
        yanhuaEffect = null;
        
    }
    public void PauseSound(bool isPause)
    {
        if (isPause)
        {
            // After Stop, Play starts the clip over from the beginning.
            this.gameObject.GetComponent<AudioSource>().Stop();
        }else
        {
            this.gameObject.GetComponent<AudioSource>().Play();
        }
    }

    void testGetMoney(){
		// Sums a split of 100 over 200 with a cap of 1, rounding the running sum to cents after
		// each add.
		float[] arr = getRandomMoneyArr (100, 200, 1);
		float tt = 0;
		for (int i = 0; i < arr.Length; i++) {
			tt += arr [i];
			tt *= 100;
			tt = Mathf.RoundToInt (tt);
			tt /= 100;
		}

	}


}
