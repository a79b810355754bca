/*
 * Downloads one asset bundle of weather prefabs, instantiates the prefab chosen by index with its
 * sound on or off, can layer a haze prefab on top, and passes the weather type to the camera
 * plane's shader component. InitAllWeatherName starts the download coroutine. Until that coroutine
 * succeeds, isLoadOk is false, so showEffect and showHazeEffect return early. Once it succeeds,
 * the callbacks fire and any weather and haze requested earlier are shown. On pause, an unfinished
 * download or an unused bundle is torn down, and on resume the download restarts from the saved
 * URL and index. Motion state and slide direction go to the host through UnityToPlatform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ISARWeatherController : MonoBehaviour {

	/// <summary>
	/// Values are used as indices into weatherNames, so both must keep the same order; Fog is 11,
	/// so haze levels 1 to 3 map to 12 to 14.
	/// </summary>
	public enum WeatherType    //特效ID
	{
		OverCast = 0, //阴
		Cloudy, //多云
		Sunny, //晴
		RainLight,//小雨
		RainMedium,//中雨
		RainStorm,//暴雨
		ThunderShower,//雷阵雨
		SnowLight,//小雪
		SnowGreat,//大雪
		RainAndSnow,//雨加雪
		HailStone,//冰雹
		Fog,//雾
		HazeLight,//轻度雾霾
		HazeMedium,//中度雾霾
		HazeHeavy//重度雾霾
	};

	public delegate void StaticChange(bool isChange);

	public delegate void LoadComOk();

	public delegate void RightMove(bool isRight);

	// 天气效果
	private GameObject effect;

	/// <summary>
	/// Kept apart from effect so haze can sit beside the main weather; showEffect destroys it.
	/// </summary>
	private GameObject hazeEffect;
	private List<GameObject> effectList = new List<GameObject>();

	// 当前设备是否已经是静止了
	private bool isStaticOk;

	//是否加载完成
	private bool isLoadOk;
	/// <summary>
	/// Last requested weather, kept before loading finishes so the coroutine and resume can show
	/// it; -1 means none.
	/// </summary>
	private int index = -1;
	/// <summary>
	/// Haze level, where 0 clears haze and -1 means none requested.
	/// </summary>
	private int hazeIndex = -1;
	/// <summary>
	/// Bundle asset names indexed by WeatherType value; InitAllWeatherName can replace the whole
	/// array.
	/// </summary>
	private string[] weatherNames = new string[] {
			"vfx_Overcast","vfx_Cloudy","vfx_Sunny","vfx_RainLight","vfx_RainMedium",
			"vfx_RainStorm","vfx_ThunderShower","vfx_SnowLight","vfx_SnowGreat","vfx_RainAndSnow",
			"vfx_HailStone","vfx_Fog","vfx_HazeLight","vfx_HazeMedium","vfx_HazeHeavy"
	};
	public GameObject CameraPlane;
	// 设备静止的委托
	public StaticChange staticChangeHandler;
	// 加载完成的委托
	public LoadComOk loadComHandler;
	//委托
	public RightMove rightMoveHandler;


	private AssetBundle bundle;
	private string loadUrl;
	private WWW loadW;
	private Coroutine loadCoroutine;
	private bool isStopWeatherSound = false;
	/// <summary>
	/// True while getEffect is loading, so a showEffect call in between returns without destroying
	/// the current effect.
	/// </summary>
	private bool isLoadCurrentEffect;

	/// <summary>
	/// Attaches the shader component that showEffect later drives; with no object named Plane, no
	/// plane update happens.
	/// </summary>
	void Start () {
		CameraPlane = GameObject.Find ("Plane");
		if (CameraPlane == null) {
			return;
		}

		CameraPlane.AddComponent<ISARCameraShaderEffect> ();
	}

	/// <summary>
	/// On pause, an unfinished download is stopped and disposed. A bundle with no live effect is
	/// unloaded and the method returns before hiding anything. On resume, if nothing is shown or
	/// loading never finished, the download restarts; otherwise the effects are shown or hidden to
	/// match the pause state.
	/// </summary>
	void OnApplicationPause(bool pause){
		if (pause) {
			//清理异步加载初始数据
			if (!isLoadOk) {
				if (loadCoroutine != null) {
					StopCoroutine (loadCoroutine);
					loadCoroutine = null;
				}
				if (loadW != null) {
					loadW.Dispose ();
					loadW = null;
				}
			}


			//把初始数据清空
			if (effect == null && bundle != null) {
				bundle.Unload (true);
				bundle = null;
				isLoadOk = false;
				return;
			}
		} else {
			if (effect == null || !isLoadOk) {
				// A download started with a null URL leaves loadUrl empty, so that download is not
				// restarted here.
				if (!string.IsNullOrEmpty (loadUrl)) {
					InitAllWeatherName (loadUrl, index);
					return;
				}
			}
		}
		ShowOrHide (!pause);

	}

	// 加载特效
	IEnumerator loadWeatherHandler(string path = null) {
		string url = string.Empty;
		if (path != null) {
			url = path;
		} else {
			url = "http://cdn.weather-host.example/d7ceb9f145c4b684806e80d17409ae06.unity3d";
		}

		// Disposes any earlier request so only one download is held.
		if (loadW != null) {
			loadW.Dispose ();
			loadW = null;
		}
		loadW = new WWW (url);
		yield return loadW;
		// On error nothing is assigned, isLoadOk stays false and no callback fires.
		if (string.IsNullOrEmpty (loadW.error)) {
			bundle = loadW.assetBundle;
			effectList = new List<GameObject>();
			// 加载完成通知平台层
			UnityToPlatform.ActiveISARWeatherDataDownloadCompleted ();
			if (loadComHandler != null) {
				loadComHandler ();
			}
			//设置一次设备是否为静止
			if (staticChangeHandler != null) {
				staticChangeHandler (isStaticOk);
			}
			// Set before the show calls so they pass their isLoadOk check.
			isLoadOk = true;
			if (index>=0) {
				showEffect(index);
			}
			// Level 0 is skipped, since it only clears haze.
			if (hazeIndex>0) {
				showHazeEffect(hazeIndex);
			}
		}
	}

	/// <summary>
	/// Unloads the bundle with its loaded assets, destroys both effect instances and the plane
	/// component, then frees unused assets and forces a collection.
	/// </summary>
	void OnDestroy() {
		isLoadOk = false;
		if (bundle != null) {
			bundle.Unload(true);
			bundle = null;
		}
		if (effect != null) {
			Destroy(effect);
			effect = null;
		}

		if (hazeEffect != null) {
			Destroy(hazeEffect);
			hazeEffect = null;
		}
		effectList.Clear();
		effectList = null;

		if (CameraPlane != null) {
			ISARCameraShaderEffect planeEffect = CameraPlane.GetComponent<ISARCameraShaderEffect> ();
			if (planeEffect != null) {
				Destroy (planeEffect);
			}
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	// 获取天气特效
	GameObject getEffect(int type) {
		string typeString = weatherNames[type];
		if (string.IsNullOrEmpty(typeString) || bundle == null) {
			return null;
		}
		Debug.Log("weatherNames = " + typeString);
		isLoadCurrentEffect = true;
		AssetBundleRequest request = bundle.LoadAssetAsync(typeString);
		if (bundle != null) {
			GameObject effect = request.asset as GameObject;
			isLoadCurrentEffect = false;
			if (effect == null) {
				return null;
			}
			AudioSource audioSource = effect.GetComponent<AudioSource>();
			if (audioSource != null) {
				audioSource.enabled = false;
			}
			return effect;
		} else {
			return null;
		}
	}

	// 显示天气特效
	public void showEffect(int type) {
		if (!isLoadOk) {
			return;
		}
		if (isLoadCurrentEffect) {
			return;
		}

		// Any haze and the old effect are removed before the new weather is built.
		if (hazeEffect != null) {
			Destroy(hazeEffect);
			hazeEffect = null;
			hazeIndex = -1;
		}
		if (effect != null) {
			Destroy(effect);
			effect = null;
		}
		index = type;
		if (index < weatherNames.Length) {
			GameObject asset = getEffect (type);
			if (asset == null) {
				return;
			}
			effect = Instantiate(asset);
			effect.SetActive(true);
			if (effect != null) {
				AudioSource audioSource = effect.GetComponent<AudioSource>();
				if (audioSource != null) {
					if (isStopWeatherSound) {
						audioSource.enabled = false;
						audioSource.Stop();
					}
					else {
						audioSource.enabled = true;
					}
				}
				//检查子对象中是否存在AudioSource
				AudioSource[] audioSourceList = effect.GetComponentsInChildren<AudioSource>();
				if (audioSourceList != null && audioSourceList.Length>0) {
					for (int i=0; i<audioSourceList.Length; ++i) {
						AudioSource audioSourceData = audioSourceList[i];
						if (isStopWeatherSound) {
							audioSourceData.enabled = false;
							audioSourceData.Stop();
						}
						else {
							audioSourceData.enabled = true;
						}
					}
				}
			}

			// Sunny gets a SunnyEffect given this object's Y angle plus 180, e.g. 30 becomes 210.
			if (index == (int)WeatherType.Sunny) {
				float eulerAnglesY = this.transform.localEulerAngles.y;
				SunnyEffect sunny = effect.GetComponent<SunnyEffect>();
				if (sunny == null) {
					sunny = effect.AddComponent<SunnyEffect>();
				}
				if (sunny != null) {
					eulerAnglesY += 180;
					sunny.RotationEffect(eulerAnglesY);
				}
			}
		}
		if (CameraPlane != null) {
			ISARCameraShaderEffect planeEffect = CameraPlane.GetComponent<ISARCameraShaderEffect> ();
			if (planeEffect != null) {
				planeEffect.ChangeShaderData ((WeatherType)type);
			}
		}
	}

	// 显示天气特效
	public void showHazeEffect(int type) {
		hazeIndex = type;
		if (type == 0) {

			if (hazeEffect != null) {
				Destroy(hazeEffect);
				hazeEffect = null;
			}
		} else {
			if (!isLoadOk) {
				return;
			}
			if ((int)WeatherType.Fog + type < weatherNames.Length) {
				GameObject asset = getEffect ((int)WeatherType.Fog + type);
				if (asset == null) {
					return;
				}
				if (hazeEffect != null) {
					Destroy(hazeEffect);
				}
				hazeEffect = Instantiate(asset);
				hazeEffect.SetActive(true);
			}
		}
	}

	// 安卓平台调用天气特效的方法
	public void SwitchWeather(string typeString) {
		if (typeString != null) {
			int type = int.Parse(typeString);
			index = type;
			showEffect(type);
		}
	}

	/// <summary>
	/// Clears isLoadOk, optionally swaps the name table, records the URL and index for resume, then
	/// starts the download.
	/// </summary>
	public void InitAllWeatherName(string url = null, int type = -1,string[] names = null) {
		isLoadOk = false;

		if (names != null) {
			weatherNames = names;
		}

		index = type;
		loadUrl = url;
		loadCoroutine = StartCoroutine (loadWeatherHandler (url));
	}

	/// <summary>
	/// The host is told only when the value actually changes.
	/// </summary>
	public bool IsStaticOK {
		get {
			return isStaticOk;
		}

		set {
			if (isStaticOk != value) {
				isStaticOk = value;
				UnityToPlatform.ActiveISARWeatherDeviceStatusUpdate (isStaticOk);
			}
		}
	}

	//显示、隐藏特效
	public void ShowOrHide(bool isShow = true) {
		if (effect != null) {
			effect.SetActive (isShow);
		}

		if (hazeEffect!=null) {
			hazeEffect.SetActive (isShow);
		}
	}

	/// <summary>
	/// Stores the stop flag for effects shown later, then stops or plays every AudioSource on the
	/// current effect; isStopSound overrides isPlay, so (true, true) stops. Haze sound is left
	/// alone.
	/// </summary>
	public void PlayEffectSound(bool isPlay, bool isStopSound = false) {
		isStopWeatherSound = isStopSound;
		if (effect != null) {
			AudioSource audioSource = effect.GetComponent<AudioSource>();
			if (audioSource != null) {
				if (!isPlay || isStopSound) {
					audioSource.Stop();
				}
				else{
					audioSource.enabled = true;
					audioSource.Play();
				}

			}
			//检查子对象中是否存在AudioSource
			AudioSource[] audioSourceList = effect.GetComponentsInChildren<AudioSource>();
			if (audioSourceList != null && audioSourceList.Length>0) {
				for (int i=0; i<audioSourceList.Length; ++i) {
					AudioSource audioSourceData = audioSourceList[i];
					if (!isPlay || isStopSound) {
						audioSourceData.Stop();
					}
					else{
						audioSourceData.enabled = true;
						audioSourceData.Play();
					}
				}
			}
		}
	}

	//控制左右滑标动画方向，根据设备移动方向
	//true 向右
	public void rightMoveDir(bool isRight) {
		UnityToPlatform.ActiveISARWeatherMoveUI (isRight);
	}
}
