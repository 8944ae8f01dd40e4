/*
 * Resizes this element's RectTransform against a 1920x1080 reference layout once in Start, which
 * ExecuteInEditMode also runs in the editor. ValidUIScaleType takes the sprite's aspect ratio
 * (16:9 without a sprite) and the screen's, then picks a width and height by ScaleType. SetSize
 * writes them as sizeDelta, or as localScale in the SCALE variant, and centres anchors and pivot.
 * The stretch modes anchor to the whole parent instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIBackground : MonoBehaviour
{
    /// <summary>
    /// DEFALUT and STRETCH act the same. WIDTH_HEIGHT and WIDTH_HEIGHT_SCALE compute the same size
    /// and differ only inside SetSize.
    /// </summary>
    public enum UIScaleType
    {
        UIST_DEFALUT = 0,
        UIST_MATCH_WIDTH = 1,
        UIST_MATCH_HEIGHT = 2,
        UIST_MATCH_WIDTH_HEIGHT = 3,
        UIST_STRETCH = 4,
        UIST_MATCH_WIDTH_HEIGHT_SCALE = 5,
        UIST_MATCH_WIDTH_ONLY = 6,
        UIST_MATCH_SCREEN = 7,
    }
    public UIScaleType ScaleType;
    /// <summary>
    /// When true, a screen ratio strictly between 1920/height and width/1080 of the element's
    /// current size keeps that size. Example: a 2400x1200 element keeps its size for screen ratios
    /// between 1.6 and about 2.22.
    /// </summary>
    public bool IsUnscaleIfInImageSizeRatio = false;

    void Start()
    {
        ValidUIScaleType();
    }

    void ValidUIScaleType()
    {
        float imgW = 1920f;
        float imgH = 1080f;

        float originW = 0;
        float originH = 0;
        Image img = GetComponent<Image>();
        bool isUnscale = false;

        float ratio;
        float screenRatio = (float)Screen.width / Screen.height;

        float stand = 16.0f / 9.0f;
        if (null != img && null != img.sprite)
        {
            imgW = img.sprite.rect.width;
            imgH = img.sprite.rect.height;

            originW = img.rectTransform.sizeDelta.x;
            originH = img.rectTransform.sizeDelta.y;
            ratio = imgW / imgH;
            if (true == IsUnscaleIfInImageSizeRatio)
            {
                if (screenRatio < originW/1080 &&
                screenRatio > 1920 / originH)
                {
                    isUnscale = true;
                }
            }
        }
        else
        {
            ratio = imgW / imgH;
        }
        RectTransform rt = GetComponent<RectTransform>();
        if (false == isUnscale)
        {

            switch (ScaleType)
            {
                case UIScaleType.UIST_DEFALUT:
                case UIScaleType.UIST_STRETCH:
                    rt.offsetMin = new Vector2(0, 0);
                    rt.offsetMax = new Vector2(0, 0);
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    break;
                case UIScaleType.UIST_MATCH_WIDTH:
                    // Width stays 1920 up to 16:9 and grows on wider screens, while height follows
                    // the image ratio, rounded by Convert.ToInt32 in the wide case. Example: a
                    // 2560x1080 screen gives 2560 by 1440 for a 16:9 image.
                    if (screenRatio <= stand)
                    {
                        SetSize(rt, 1920, 1920 / ratio);
                    }
                    else
                    {
                        float newW = 1920 * screenRatio / stand;
                        float newH = Convert.ToInt32(newW / ratio);
                        SetSize(rt, newW, newH);
                    }
                    break;
                // Sets only the horizontal size with the current anchors and bypasses SetSize, so
                // no extra unit or re-anchoring is applied.
                case UIScaleType.UIST_MATCH_WIDTH_ONLY:
                    if (screenRatio <= stand)
                    {
                        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920);
                    }
                    else
                    {
                        float newW = 1920 * screenRatio / stand;
                        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newW);
                    }
                    break;
                case UIScaleType.UIST_MATCH_HEIGHT:
                    // Height is 1080 on screens at or wider than 16:9 and 1920/screenRatio on
                    // narrower ones. Example: a 4:3 screen gives a height of 1440 and, for a 16:9
                    // image, a width of 2560.
                    if (screenRatio <= stand)
                    {
                        float newH = 1920 / screenRatio;
                        float newW = Convert.ToInt32(newH * ratio);

                        SetSize(rt, newW, newH);
                    }
                    else
                    {
                        SetSize(rt, 1080 * ratio, 1080);
                    }
                    break;
                case UIScaleType.UIST_MATCH_WIDTH_HEIGHT:
                case UIScaleType.UIST_MATCH_WIDTH_HEIGHT_SCALE:
                    // An image narrower than the screen is fitted by width, otherwise by height.
                    // Either way it covers the reference area and overflows along one axis.
                    if (ratio < screenRatio)
                    {
                        if (screenRatio <= stand)
                        {
                            SetSize(rt, 1920, 1920 / ratio);
                        }
                        else
                        {
                            float newW = 1920 * screenRatio / stand;
                            float newH = Convert.ToInt32(newW / ratio);
                            SetSize(rt, newW, newH);
                        }

                    }
                    else
                    {
                        float newH;
                        if (screenRatio <= stand)
                        {
                            newH = 1920 / screenRatio;
                        }
                        else
                        {
                            newH = 1080;
                        }
                        float newW = Convert.ToInt32(newH * ratio);
                        SetSize(rt, newW, newH);
                    }
                    break;
                case UIScaleType.UIST_MATCH_SCREEN:
                    // Follows the screen's ratio and ignores the image's: 1920 by 1920/screenRatio
                    // on narrower screens, and screenRatio*1080 by 1080 otherwise.
                    if (screenRatio < stand)
                    {
                        SetSize(rt, 1920, 1920 / screenRatio);
                    }
                    else
                    {
                        SetSize(rt, 1080 * screenRatio, 1080);
                    }
                    break;

            }

        }
        else
        {
            // Restores the size read at the start; a zero width falls back to the sprite's pixel
            // size.
            if (0 != originW)
            {
                SetSize(rt, originW, originH);
            }
            else
            {
                SetSize(rt, imgW, imgH);
            }
        }
    }
    void SetSize(RectTransform rt, float w, float h)
    {
        if (ScaleType == UIScaleType.UIST_MATCH_WIDTH_HEIGHT_SCALE)
        {
            Vector3 scale = rt.localScale;
            scale.x = w / rt.sizeDelta.x;
            scale.y = h / rt.sizeDelta.y;
            rt.localScale = scale;
        }
        else
        {
            // Each axis ends one unit larger than computed.
            rt.sizeDelta = new Vector2(w + 1, h + 1);
        }
        // Centred anchors and pivot keep the element centred and let the new size extend evenly on
        // both sides.
        rt.anchorMin = Vector2.one * 0.5f;
        rt.anchorMax = Vector2.one * 0.5f;
        rt.pivot = Vector2.one * 0.5f;
    }
}
