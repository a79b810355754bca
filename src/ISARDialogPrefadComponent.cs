using UnityEngine;

// On "DialogPrefad": one bubble of the watch component. Shows a pushed texture; the page moves it on.
public class ISARDialogPrefadComponent : MonoBehaviour {

    public bool isInitTexture = false;
    public int moveCount = 0;
    public bool isMove = false;

    private Renderer GetDialogRenderer()
    {
        Renderer dialogRenderer = GetComponent<Renderer>();
        if (dialogRenderer == null)
        {
            dialogRenderer = GetComponentInChildren<Renderer>();
        }
        return dialogRenderer;
    }

    // scale: x = width, y = height of the picture; the plane lies in x/z and is flipped like an image widget.
    public void SetTexture(Texture2D texture, Vector3 scale)
    {
        Renderer dialogRenderer = GetDialogRenderer();
        if (dialogRenderer != null)
        {
            dialogRenderer.material.mainTexture = texture;
            dialogRenderer.enabled = true;
        }
        transform.localScale = new Vector3(-scale.x, 1f, -scale.y);
        isInitTexture = true;
    }

    public void clearTexture()
    {
        Renderer dialogRenderer = GetDialogRenderer();
        if (dialogRenderer != null)
        {
            dialogRenderer.material.mainTexture = null;
            dialogRenderer.enabled = false;
        }
        isInitTexture = false;
        moveCount = 0;
        isMove = false;
    }
}
