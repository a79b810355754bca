using UnityEngine;
using System.Runtime.InteropServices;

public class ISARFileDownloader
{
	public bool isDone;
	public int errorCode;
	public string fileuURL;
	public int index;

	#if UNITY_IPHONE
	[DllImport("__Internal")]
	private static extern void ISARStartFileDownloader(string url);
	[DllImport("__Internal")]
	private static extern bool ISARFileDownloaderCompleted(string url, ref int error);
	[DllImport("__Internal")]
	private static extern void ISARFileDownloaderCancel(string url);
#else
	private static void ISARStartFileDownloader(string url){ }
	private static bool ISARFileDownloaderCompleted(string url, ref int error){ return true; }
	private static void ISARFileDownloaderCancel(string url){ }
#endif

	public ISARFileDownloader (string url) {
		fileuURL = url;
		ISARStartFileDownloader(fileuURL);
	}

	public bool Done 
	{
		get {
			isDone = ISARFileDownloaderCompleted(fileuURL, ref errorCode);
			return isDone;
		}
	}

	public void Cancel()
	{
		ISARFileDownloaderCancel(fileuURL);
	}
	
	public void CheckDone()
	{
		isDone = ISARFileDownloaderCompleted(fileuURL, ref errorCode);
	}
}
