/*
 * Fits the Image's sprite into the size the image had at start, keeping the sprite's aspect.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageAutoScaler : MonoBehaviour
{
    private Image image;
    private Vector2 maxSize;

    void Awake()
    {
        image = GetComponent<Image>();
        maxSize = image.rectTransform.sizeDelta;
    }

    public void Scale()
    {
        if (image == null)
            Awake();
        if (image.sprite == null)
            return;
        Vector2 spriteSize = image.sprite.rect.size;
        if (spriteSize.x <= 0f || spriteSize.y <= 0f)
            return;
        float factor = Mathf.Min(maxSize.x / spriteSize.x, maxSize.y / spriteSize.y);
        image.rectTransform.sizeDelta = spriteSize * factor;
    }
}
