/*
 * Keeps a wall's tint color and wallpaper pattern index in PlayerPrefs, outside the SaveData
 * lists. It subscribes to SaveManager's OnSaveStarts and OnRestoreStarts, so its values are
 * written at the start of each save and read back when a restore begins. Keys combine a fixed
 * prefix, the GameObject name and a per-field suffix, so walls with the same name and suffixes
 * share values. The color is stored as a six-digit hex string, and the pattern as an index into
 * the wallpaper sprites of the stamp item's StampUI on the content bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


public class SaveableWall : MonoBehaviour
{
    private const string KEY_BASE = "W_SimpleSave_";

    [SerializeField]
    private SpriteRenderer spriteRendererColor;

    [SerializeField]
    private SpriteRenderer spriteRendererPattern;

    [SerializeField]
    private string _saveKeyColor = "ColorWallFreddy";

    [SerializeField]
    private bool _handlePatternStyle = true;


    [SerializeField]
    private string _saveKeyPatternStyle = "PatternStyleWallFreddy";

    /// <summary>
    /// -1 means that no pattern has been chosen, and restore skips it; SetPatternId is how other
    /// code records a choice.
    /// </summary>
    int _patternId = -1;

    void Awake()
    {
        // Removing the handler before adding it keeps it from being registered twice.
        Singleton<SaveManager>.Instance.OnRestoreStarts -= OnRestoreStarts;
        Singleton<SaveManager>.Instance.OnRestoreStarts += OnRestoreStarts;

        Singleton<SaveManager>.Instance.OnSaveStarts -= OnSaveStarts;
        Singleton<SaveManager>.Instance.OnSaveStarts += OnSaveStarts;
    }

    void OnDestroy()
    {
        Singleton<SaveManager>.Instance.OnRestoreStarts -= OnRestoreStarts;
        Singleton<SaveManager>.Instance.OnSaveStarts -= OnSaveStarts;
    }


    private void OnRestoreStarts()
    {
        // Both renderers fall back to this object's own SpriteRenderer, so when neither is
        // assigned, the color and the pattern go to the same renderer.
        if (spriteRendererColor == null)
        {
            spriteRendererColor = this.gameObject.GetComponent<SpriteRenderer>();
        }

        if (spriteRendererPattern == null)
        {
            spriteRendererPattern = this.gameObject.GetComponent<SpriteRenderer>();
        }


        if (spriteRendererColor != null)
        {
            // A key that was never saved returns the null default, which the empty check skips.
            string hexColor = PlayerPrefs.GetString(GetFullKey(_saveKeyColor), null);
            if (!string.IsNullOrEmpty(hexColor))
            {
                Color color = GetColorFromHeyToColor(hexColor);
                spriteRendererColor.color = color;
            }
        }


        if (spriteRendererPattern != null && _handlePatternStyle)
        {
            // The -1 default for a never-saved key leaves the current sprite untouched.
            _patternId = PlayerPrefs.GetInt(GetFullKey(_saveKeyPatternStyle), -1);
            if (_patternId != -1)
            {
                // The stamp config locates the stamp's UI on the content bar, whose StampUI holds
                // the wallpaper sprites. Each missing link logs a warning and stops the pattern
                // restore, and the color applied above is kept.
                ItemConfig stampConfig = Singleton<SaveManager>.Instance.GetReferenceManager().GetItemConfigurationFor(SaveData.DataType.Stamp);
                if (stampConfig == null)
                {
                    Debug.LogWarning("stampConfig could not be found, can not restore pattern for wall, etc.");
                    return;
                }

                ItemUI itemUi = Singleton<UIManager>.Instance.InGameUI.ContentBar.GetItemUi(stampConfig);
                if (itemUi == null)
                {
                    Debug.LogWarning("itemUi could not be found, can not restore pattern for wall, etc.");
                    return;
                }

                StampUI stampUi = itemUi.GetComponentInChildren<StampUI>();
                if (stampUi == null)
                {
                    Debug.LogWarning("stampUi could not be found, can not restore pattern for wall, etc.");
                    return;
                }

                try
                {
                    List<Sprite> sprites = stampUi.Get().WallPaper;
                    if (sprites == null)
                    {
                        Debug.LogWarning("sprites for wall pattern not available");
                    }


                    // For example, a saved index of 5 with only 4 sprites available is rejected
                    // and the sprite is left as it is.
                    if (_patternId >= 0 && _patternId < sprites.Count)
                    {
                        Sprite newSprite = sprites[_patternId];
                        if (newSprite != null)
                        {
                            spriteRendererPattern.sprite = newSprite;
                        }
                        else
                        {
                            Debug.LogWarning("sprites for wall pattern is null, ignore restore");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("saved sprite id for wall pattern is out of bounds, could not restore pattern");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("sprite for wall pattern could not be found " + e);
                }
            }
        }
    }

    private string GetFullKey(string key)
    {
        // For example, an object named Wall1 with a key suffix of Color gives
        // W_SimpleSave_Wall1Color.
        return KEY_BASE + this.gameObject.name + key;
    }

    public void SetPatternId(int newId)
    {
        _patternId = newId;
    }

    public int GetPatternId()
    {
        return _patternId;
    }




    private void OnSaveStarts()
    {
        if (spriteRendererColor != null)
        {
            // Alpha is not stored; the restored color is always opaque.
            PlayerPrefs.SetString(GetFullKey(_saveKeyColor), ToHex(spriteRendererColor.color));
        }

        if (spriteRendererPattern != null)
        {
            // Written even when _handlePatternStyle is false; the flag only controls restore.
            PlayerPrefs.SetInt(GetFullKey(_saveKeyPatternStyle), _patternId);
        }
    }



    /// <summary>
    /// Expects at least six hex digits after '#' is removed and the text is upper-cased. Each pair
    /// is computed as high*16+low over 255, so "#FF8000" gives (1, 128/255 ≈ 0.502, 0).
    /// </summary>
    public Color GetColorFromHeyToColor(string hexStr)
    {
        string hex = hexStr.ToUpper().Replace("#", string.Empty);
        float r = (float)((HexToInt(hex[1]) + HexToInt(hex[0]) * 16.0) / 255.0);
        float g = (float)((HexToInt(hex[3]) + HexToInt(hex[2]) * 16.0) / 255.0);
        float b = (float)((HexToInt(hex[5]) + HexToInt(hex[4]) * 16.0) / 255.0);
        return new Color(r, g, b);
    }

    /// <summary>
    /// Each channel is scaled to 0..255 and split into a floored high digit and a rounded low digit
    /// capped at 15. For example, r = 0.5 gives 127.5: high digit 7, low digit round(15.5) = 16
    /// capped to 15, so "7F", which reads back as 127/255.
    /// </summary>
    private string ToHex(Color color)
    {
        float r = color.r * 255f;
        float g = color.g * 255f;
        float b = color.b * 255f;

        string rv = GetHex((int)Mathf.Floor(r / 16));
        string r0 = GetHex(Mathf.Min(15, (int)Mathf.Round(r % 16)));
        string gv = GetHex((int)Mathf.Floor(g / 16));
        string g0 = GetHex(Mathf.Min(15, (int)Mathf.Round(g % 16)));
        string bv = GetHex((int)Mathf.Floor(b / 16));
        string b0 = GetHex(Mathf.Min(15, (int)Mathf.Round(b % 16)));

        return "#" + rv + r0 + gv + g0 + bv + b0;
    }

    private string GetHex(int index)
    {
        char[] hex = "0123456789ABCDEF".ToCharArray();
        return hex[index].ToString();
    }



    /// <summary>
    /// Only digits and upper-case A to F are recognised, which is why the parser upper-cases the
    /// string first; any other character returns -1.
    /// </summary>
    private static int HexToInt(char hexChar)
    {
        switch (hexChar)
        {
            case '0': return 0;
            case '1': return 1;
            case '2': return 2;
            case '3': return 3;
            case '4': return 4;
            case '5': return 5;
            case '6': return 6;
            case '7': return 7;
            case '8': return 8;
            case '9': return 9;
            case 'A': return 10;
            case 'B': return 11;
            case 'C': return 12;
            case 'D': return 13;
            case 'E': return 14;
            case 'F': return 15;

            default: return -1;
        }
    }

 
}
