/*
 * At Start, when Vuforia is enabled, replaces every material on this object's renderer with
 * maskMaterial.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the Mask functionality.
    /// </summary>
    public class MaskOutBehaviour : MaskOutAbstractBehaviour
    {
        private void Start()
        {
            if (QCARRuntimeUtilities.IsQCAREnabled())
            {
                Renderer meshRenderer = GetComponent<Renderer>();
                int count = meshRenderer.materials.Length;

                if (count == 1)
                {
                    meshRenderer.sharedMaterial = maskMaterial;
                }
                else
                {
                    // With several materials, an array of the same length is filled with
                    // maskMaterial so every submesh slot gets the mask; a count of zero yields an
                    // empty array.
                    Material[] masks = new Material[count];
                    for (int i = 0; i < count; i++)
                    {
                        masks[i] = maskMaterial;
                    }
                    meshRenderer.sharedMaterials = masks;
                }
            }
        }
    }

}
