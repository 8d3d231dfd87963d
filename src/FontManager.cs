/*
 * Keeps this font holder alive across scene loads and registers it with ChangeFont.Instance for
 * language font lookup.
 */
using UnityEngine;
using TMPro;

public class FontManager : MonoBehaviour
{
    public TMP_FontAsset ChineseFont;
    public TMP_FontAsset RussianFont;
    public TMP_FontAsset KoreanFont;

    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
        ChangeFont.Instance.FontManager = this;
    }
}
