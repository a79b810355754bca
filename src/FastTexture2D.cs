using UnityEngine;

// Result of an asynchronous image load: the texture, whether it loaded, and its source URL.
public class FastTexture2D : UnityEngine.Object
{
    public bool isLoaded = false;
    public Texture2D NativeTexture = null;
    public string url = null;
}
