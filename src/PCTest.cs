/*
 * Test harness that exercises host-facing calls: parsing hex colour strings, fetching theme data
 * with fixed request headers, building sized image URLs, and starting or stopping AR themes from
 * buttons. Update polls the static status field. Setting it to 1 starts one theme download and
 * moves it to 2, so the download runs once, and the response text goes to ISARThemeDerivedManager.
 * Start only logs a new pose array and a converted colour.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PCTest : MonoBehaviour {
	private string strHttpRandomInfoList = "https://api.weather-host.example/api/sdk/resource?";
	/// <summary>
	/// Start time of the latest request; a reply later than delayTime seconds, 15 here, is treated
	/// as failed.
	/// </summary>
	float beginTime = 0.0f;
	float delayTime = 15.0f;
	string strHttp = "https://api.weather-host.example/api/resource/animation_v4/";
	string strCDN_PIC = "https://files.weather-host.example/MD5.FORMAT?x-oss-process=image/resize,w_SIZE,limit_1,format,FORMAT";
	string strPicMD5 = "b8be31439a565b90e255a2aa5a8eaf1b_jpeg";

	Button arFromSearchBtn;
	Button arFromDiscoverBtn;
	Button arStopBtn;
	public UnityEngine.UI.Image image;
	void Start () {
		PoseData poseData = new PoseData ();
		poseData.orientation = new float[4];
		Debug.Log ("poseData.orientation[0] : " + poseData.orientation [0]);
		string strr = "";
		Color cc = convertColor2(strr);
		Debug.Log ("c 222222 : " + cc);
	}

	IEnumerator TestIe() {
		yield return new WaitForSeconds(5.0f);

	}

	IEnumerator TestIe2() {
		Debug.Log("time 0 : " + Time.time);

		for (int i = 0; i < 10; i+=3) {
			Debug.Log("time 1 : " + Time.time);
			yield return new WaitForSeconds(i);
			Debug.Log("time 2 : " + Time.time);
		}

	}

	/// <summary>
	/// Splits a hex RGB integer into bytes, e.g. "FF8000" gives r 1, g 128/255 ≈ 0.5, b 0; alpha is
	/// always 1, and invalid text throws.
	/// </summary>
	private Color convertColor(string colorString)
	{
		int v = int.Parse(colorString, System.Globalization.NumberStyles.HexNumber);
		Color c = new Color();
		c.r = Convert.ToByte((v >> 16) & 0xff) / 255.0f;
		c.g = Convert.ToByte((v >> 8) & 0xff) / 255.0f;
		c.b = Convert.ToByte(v & 0xff) / 255.0f;
		c.a = 1;
		return c;
	}

	/// <summary>
	/// Same conversion, but any parse failure, including the empty string passed by Start, returns
	/// opaque white.
	/// </summary>
	private Color convertColor2(string colorString)
	{
		Color c;
		try{
			int v = int.Parse(colorString, System.Globalization.NumberStyles.HexNumber);
			c = new Color();
			c.r = Convert.ToByte((v >> 16) & 0xff) / 255.0f;
			c.g = Convert.ToByte((v >> 8) & 0xff) / 255.0f;
			c.b = Convert.ToByte(v & 0xff) / 255.0f;
			c.a = 1;
		} catch (Exception e) {
			UtilDebug.Log ("convertColor2 Exception");
			c = new Color(1f,1f,1f,1f);
		}
		Debug.Log ("cccccc end ");
		return c;
	}

	/// <summary>
	/// Static, so any code can set it to 1 to trigger the download in Update.
	/// </summary>
	public static int status;
	void Update () {
		if (status == 1) {
			status = 2;
			StartCoroutine (GetOnlineAnimationString(strHttp + strPicMD5));
		}
	}

	/// <summary>
	/// Search and discover send the same argument; the stop button ends the search.
	/// </summary>
	void OnButtonClick(GameObject go) {
		if (go == arFromSearchBtn.gameObject) {
			UtilDebug.Log ("arFromSearchBtn");
			ISARDerivedManager.Instance.StartThemeFromSearch ("320&213&" + strPicMD5 + "&1");
		}
		else if (go == arFromDiscoverBtn.gameObject) {
			UtilDebug.Log ("arFromDiscoverBtn");
			ISARDerivedManager.Instance.StartThemeFromOther ("320&213&" + strPicMD5 + "&1");
		}
		else if (go == arStopBtn.gameObject) {
			UtilDebug.Log ("arStopBtn");
			ISARDerivedManager.Instance.StopSearch ();
		}
	}

	IEnumerator GetOnlineAnimationString(string strUrl)
	{
		Dictionary<string,string>header = GetHeader();
		WWW www = new WWW(strUrl, null, header);
		beginTime = Time.time;
		yield return www;
		// A successful reply still counts as failed when it took longer than delayTime.
		if (!string.IsNullOrEmpty(www.error) || Time.time - beginTime > delayTime)
		{
			UtilDebug.Log(www.error);
		}
		else
		{
			UtilDebug.Log("www succ : " + www.text);

			ISARThemeDerivedManager.Instance.LoadThemeData(www.text);
		}
	}

	/// <summary>
	/// Format is the text after the first underscore, e.g. "abc_jpeg" gives "jpeg"; with no
	/// underscore, IndexOf gives -1 and the whole string becomes the format. MD5 and FORMAT are
	/// replaced in the path and SIZE in the query.
	/// </summary>
	public string GetUrlFromMD5(string md5,int width)
	{
		string format = md5.Substring (md5.IndexOf ("_",StringComparison.Ordinal) + 1);
		string url=strCDN_PIC;
		if(url.Contains("?")){
			string[] urlArr=url.Split(new char[]{'?'});
			string url1=urlArr[0].Replace("MD5",md5).Replace("FORMAT",format);
			string url2 = urlArr[1].Replace("SIZE",width.ToString());
			return url1+"?"+url2;
		}
		return url.Replace("MD5",md5).Replace("FORMAT",format).Replace("SIZE",width.ToString());
	}


	IEnumerator LoadAnimationIcons(string strUrl)
	{
		WWW www = new WWW(strUrl);
		beginTime = Time.time;
		yield return www;
		if (!string.IsNullOrEmpty(www.error) || Time.time - beginTime > delayTime)
		{
			UtilDebug.Log(www.error);
		}
	}

	IEnumerator GetRandomInfoList(string strUrl)
	{
		JsonData inputData = new JsonData();
		inputData["count"] = "10";
		inputData["pos"] = "0";
		// Posts count "10" and pos "0" as JSON, encoded with the system default encoding.
		byte[] postBytes = System.Text.Encoding.Default.GetBytes(inputData.ToJson());
		Dictionary<string,string>header = GetHeader();
		WWW www = new WWW(strUrl, postBytes, header);
		beginTime = Time.time;
		yield return www;
		if (!string.IsNullOrEmpty(www.error) || Time.time - beginTime > delayTime)
		{
			UtilDebug.Log(www.error);
		}
		else
		{
			UtilDebug.Log("www succ : " + www.text);
		}
	}

	/// <summary>
	/// Builds the device and app identification headers that both server requests send.
	/// </summary>
	private Dictionary<string,string> GetHeader()
	{
		Dictionary<string,string>header = new Dictionary<string, string>();
		header.Add("imei","IMEI_PLACEHOLDER");
		header.Add("User-Agent","selbevex 3.51 (PLK-CL00; Android 6.0; zh_CN)");
		header.Add("version","3.51");
		header.Add("appKey","APP_KEY_PLACEHOLDER");
		header.Add("appid","APP_ID_PLACEHOLDER");
		return header;
	}
}
