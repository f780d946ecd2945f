/*
 * Sets mipMapBias to one target value. At Start it is applied to every loaded Texture when
 * _allTexturesOnStart is on; choosing Adjust from the component's context menu applies it to the
 * listed textures.
 */
using UnityEngine;

public class MipMapBiasAdjusterS : MonoBehaviour
{
    [Tooltip("Adjust all textures found in scene?")]
    public bool _allTexturesOnStart = false;

    [Header("References")]
    public Texture[] _texturesToAdjust;

    [Header("Settings")]
    [Tooltip("A positive bias makes a texture appear extra blurry, while a negative bias sharpens the texture. Note that using large negative bias can reduce performance, so it's not recommended to use more than -0.5 negative bias.)")]
    public float _target = -2f;

    private void Start()
    {
        if (_allTexturesOnStart)
        {
            // FindObjectsOfTypeAll returns loaded assets as well as scene objects, so textures
            // outside the scene are changed too.
            Object[] objects = Resources.FindObjectsOfTypeAll(typeof(Texture));

            foreach (Texture itemTexture in objects)
            {
                itemTexture.mipMapBias = _target;
            }
        }
    }

    [ContextMenu("Adjust")]
    public void Adjust()
    {
        foreach (Texture itemTexture in _texturesToAdjust)
        {
            itemTexture.mipMapBias = _target;
        }
    }
}
