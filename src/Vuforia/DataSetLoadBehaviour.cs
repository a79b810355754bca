/*
 * Loads and activates Vuforia target datasets from absolute file paths. LoadTemplate replaces the
 * pending lists with one name and runs the loader at once. On Android, the override adds the app's
 * external files folder and its ISAR subfolder as search directories. Each dataset is created on
 * the shared ObjectTracker and is activated only if it is also listed for activation.
 */
using UnityEngine;
using System;


namespace Vuforia
{
	/// <summary>
	/// A custom handler that registers the DataSet Load event and loads DataSets in a specific order.
	/// </summary>
    public class DataSetLoadBehaviour : DataSetLoadAbstractBehaviour
    {
		public DataSetLoadBehaviour()
		{
		}

		public void SetAddExternalSearchDir(string path) {
			Debug.Log ("SetAddExternalSearchDir =" + path);
			base.AddExternalDatasetSearchDir (path);
		}

		public void LoadTemplate(string name) {
			Debug.Log ("LoadTemplate name=" + name);
			// Clearing both lists first means each call loads and activates only the named
			// dataset.
			mDataSetsToLoad.Clear();
			mDataSetsToActivate.Clear();
			mDataSetsToLoad.Add (name);
			mDataSetsToActivate.Add (name);
			LoadDatasetsAndroid ();
			Debug.Log ("end Load **************************");
		}

		public void LoadDatasetsAndroid()
		{
			// With Vuforia disabled, nothing is loaded or logged.
			if (!QCARRuntimeUtilities.IsQCAREnabled())
			{
				return;
			}

			ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();

			// Get paths of datasets to load
			foreach (string dataSetPath in mDataSetsToLoad)
			{
				DataSet dataSet = null;
				if (DataSet.Exists(dataSetPath, QCARUnity.StorageType.STORAGE_ABSOLUTE))
				{
					// Create dataset instance
					dataSet = objectTracker.CreateDataSet();
					if (!dataSet.Load(dataSetPath, QCARUnity.StorageType.STORAGE_ABSOLUTE))
					{
						Debug.LogError("Failed to load data set " + dataSetPath + ".");
						// A dataset that exists but fails to load skips both the not-found message
						// and activation.
						continue;
					}
				}

				if (dataSet == null)
				{
					Debug.LogError("Unable to find " + dataSetPath + " in extended root locations");
				}

				// Activate the dataset if it is in the list for activation
				if (mDataSetsToActivate.Contains(dataSetPath))
				{
					if (dataSet != null)
					{
						objectTracker.ActivateDataSet(dataSet);
					}
					else
					{
						Debug.LogError("Dataset " + dataSetPath + " could not be loaded and cannot be activated.");
					}
				}
			}
		}


		public override void AddOSSpecificExternalDatasetSearchDirs() {

			if (Application.platform == RuntimePlatform.Android) {
				AndroidJavaClass environment = new AndroidJavaClass ("android.os.Environment");
				AndroidJavaObject androidSDDir = environment.CallStatic<AndroidJavaObject> ("getExternalStorageDirectory");
				string newPath = androidSDDir.Call<string> ("getAbsolutePath");

				AndroidJavaClass jcPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");  
				AndroidJavaObject jo = jcPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
				string packageName = jo.Call<string> ("getPackageName");
	
				// Both paths are built from the external storage root and the running activity's
				// package name, so they point into this app's own files folder, and they are added
				// on Android only.
				base.AddExternalDatasetSearchDir (newPath + "/Android/data/" + packageName + "/files/");
				base.AddExternalDatasetSearchDir (newPath + "/Android/data/" + packageName + "/files/ISAR/");

			}
		}

    }
}
