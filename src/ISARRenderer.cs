/*
 * The camera background renderer as the scripts see it. Instance is the one ISARRendererImpl;
 * GetVideoTextureInfo gives the camera image size used to fit the projection and the plane.
 */
using UnityEngine;

public abstract class ISARRenderer
{
    public struct Vec2I
    {
        public int x;
        public int y;

        public Vec2I(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct CameraTextureInfo
    {
        public Vec2I imageSize;
        public Vec2I textureSize;
    }

    private static ISARRenderer sInstance = null;

    public static ISARRenderer Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new ISARRendererImpl();
            }
            return sInstance;
        }
    }

    public abstract CameraTextureInfo GetVideoTextureInfo();
    public abstract bool SetCameraBackgroundTexture(Texture2D texture, int nativeTextureID);
    public abstract void Pause(bool pause);
}
