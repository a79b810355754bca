/*
 * The target templates (datasets) the tracker has been given. LoadTemplate is the app's message to
 * the ISARCamera object, which ISARBehaviour.LoadTemplate answers too by loading the file into the
 * tracker; here it is only noted, so this sits on the same object. A template is named by its
 * path or its file name without extension. Turning templates back on loads them again.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DataSetLoadBehaviour : MonoBehaviour
{
    private class DataSetEntry
    {
        public string path;
        public bool active;
    }

    public static DataSetLoadBehaviour Instance { get; private set; }

    private readonly List<DataSetEntry> dataSets = new List<DataSetEntry>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void LoadTemplate(string filePath)
    {
        DataSetEntry entry = dataSets.Find(d => d.path == filePath);
        if (entry == null)
        {
            entry = new DataSetEntry { path = filePath };
            dataSets.Add(entry);
        }
        entry.active = true;
        Debug.Log("DataSetLoadBehaviour: template " + filePath + " loaded");
    }

    public void DestroyAllDataSets(bool destroyTrackables)
    {
        dataSets.Clear();
        Debug.Log("DataSetLoadBehaviour: all templates dropped");
    }

    public void ActiveCacheDatasets(bool active)
    {
        foreach (DataSetEntry entry in dataSets)
        {
            SetActive(entry, active);
        }
    }

    public void DeactiveDatasetsExceptName(string name)
    {
        foreach (DataSetEntry entry in dataSets)
        {
            SetActive(entry, entry.path == name || Path.GetFileNameWithoutExtension(entry.path) == name);
        }
    }

    private void SetActive(DataSetEntry entry, bool active)
    {
        if (entry.active == active)
        {
            return;
        }
        entry.active = active;
        if (active)
        {
            ISARWrapper.Instance.ISARLoadTempLate(entry.path);
        }
        Debug.Log("DataSetLoadBehaviour: template " + entry.path + (active ? " on" : " off"));
    }
}
