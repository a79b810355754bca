/*
 * Returns a fixed 640x480 image inside a 1024x512 texture, accepts every background texture by
 * returning true, and ignores pause.
 */
using UnityEngine;

class ISARRendererImpl : ISARRenderer
{
    public ISARRendererImpl()
    {
    }

    /// <summary>
    /// UpdateProjection scales the projection from this imageSize.
    /// </summary>
    public override CameraTextureInfo GetVideoTextureInfo()
    {
        return new ISARRenderer.CameraTextureInfo()
        {
            imageSize = new ISARRenderer.Vec2I(640, 480),
            textureSize = new ISARRenderer.Vec2I(1024, 512)
        };
    }

    public override bool SetCameraBackgroundTexture(Texture2D Texture, int nativeTextureID)
    {
        return true;
    }

    public override void Pause(bool pause)
    {
    }

}
