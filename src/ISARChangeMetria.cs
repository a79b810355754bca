/*
 * Sets a bundle texture from the handler as the main texture of every material whose name matches
 * materialName, on this object and its children, inactive ones included. A missing handler or
 * texture changes nothing.
 */
using UnityEngine;

// Puts a texture of the model bundle (kept by ISARImgDataHandler) on the model's materials of a given name.
public class ISARChangeMetria : MonoBehaviour {

    public void ChangeMaterialImg(string materialName, string textureName, ISARImgDataHandler handler)
    {
        if (handler == null || string.IsNullOrEmpty(materialName))
        {
            return;
        }
        Texture2D texture = handler.GetTexture(textureName);
        if (texture == null)
        {
            return;
        }

        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            Material[] materials = renderers[i].materials;
            bool changed = false;
            for (int j = 0; j < materials.Length; j++)
            {
                // Unity gives per-renderer material copies an " (Instance)" suffix, which is
                // removed before the comparison.
                if (materials[j] != null && materials[j].name.Replace(" (Instance)", string.Empty) == materialName)
                {
                    materials[j].mainTexture = texture;
                    changed = true;
                }
            }
            if (changed)
            {
                // The array is written back only when one of its materials changed.
                renderers[i].materials = materials;
            }
        }
    }
}
