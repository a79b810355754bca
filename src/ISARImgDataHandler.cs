using UnityEngine;
using System.Collections.Generic;

// Reads the "ImgData" and "AniData" text assets of a model bundle.
// ImgData: first line = child that gets ISARChangeMetria (empty = the model root),
//          further lines = textures of the bundle that material changes may use.
// AniData: first line = child that gets ISARAniController.
// The textures are loaded at once: the bundle is unloaded right after the model has loaded.
public class ISARImgDataHandler
{
    private const string IMG_DATA_NAME = "ImgData";
    private const string ANI_DATA_NAME = "AniData";

    private string mModelImgName = string.Empty;
    private string mModelAniName = string.Empty;
    private AssetBundle mBundle;
    private Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();

    public string ModelImgName
    {
        get { return mModelImgName; }
    }

    public string ModelAniName
    {
        get { return mModelAniName; }
    }

    public void LoadBundleHandler(AssetBundle bundle)
    {
        if (bundle == null)
        {
            return;
        }
        mBundle = bundle;

        string[] imgLines = ReadLines(bundle, IMG_DATA_NAME);
        if (imgLines.Length > 0)
        {
            mModelImgName = imgLines[0];
        }
        for (int i = 1; i < imgLines.Length; i++)
        {
            LoadTexture(imgLines[i]);
        }

        string[] aniLines = ReadLines(bundle, ANI_DATA_NAME);
        if (aniLines.Length > 0)
        {
            mModelAniName = aniLines[0];
        }
    }

    public Texture2D GetTexture(string textureName)
    {
        if (string.IsNullOrEmpty(textureName))
        {
            return null;
        }
        if (mTextures.ContainsKey(textureName))
        {
            return mTextures[textureName];
        }
        return LoadTexture(textureName);
    }

    public void DestoryAllData()
    {
        mTextures.Clear();
        mBundle = null;
        mModelImgName = string.Empty;
        mModelAniName = string.Empty;
    }

    private Texture2D LoadTexture(string textureName)
    {
        if (string.IsNullOrEmpty(textureName) || mBundle == null || !mBundle.Contains(textureName))
        {
            return null;
        }
        Texture2D texture = mBundle.LoadAsset<Texture2D>(textureName);
        if (texture != null)
        {
            mTextures[textureName] = texture;
        }
        return texture;
    }

    private static string[] ReadLines(AssetBundle bundle, string assetName)
    {
        if (!bundle.Contains(assetName))
        {
            return new string[0];
        }
        TextAsset textAsset = bundle.LoadAsset<TextAsset>(assetName);
        if (textAsset == null || textAsset.text == null)
        {
            return new string[0];
        }
        string[] lines = textAsset.text.Replace("\r", string.Empty).Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i].Trim();
        }
        return lines;
    }
}
