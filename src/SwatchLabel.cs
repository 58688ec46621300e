/*
 * Writes the hex RGB code of the palette colour at Palette.Colour into this object's text every
 * frame.
 */
using TMPro;
using UnityEngine;


[RequireComponent(typeof(TMP_Text))]
public class SwatchLabel : MonoBehaviour
{
    public ColourPaletteSprite Palette;

    void Update()
    {
        var text = GetComponent<TMP_Text>();
        text.text = "#" + ColorUtility.ToHtmlStringRGB(ColourPaletteSprite.Colours[Palette.Colour]);
    }





}
