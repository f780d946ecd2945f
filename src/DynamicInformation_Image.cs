/*
 * Shows a texture in a raw image and sets the layout element's preferred size to the texture's
 * pixel width and height, so layout reserves exactly that space.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamicInformation_Image : MonoBehaviour
{
    [SerializeField]
    private RawImage _image;
    [SerializeField]
    private LayoutElement _layoutElement;
    public int ImageID = 0;

    public void SetTexture(Texture texture)
    {
        _layoutElement.preferredHeight = texture.height;
        _layoutElement.preferredWidth = texture.width;
        _image.texture = texture;
    }
}
