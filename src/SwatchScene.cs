/*
 * At startup converts one fixed hex colour to hue, saturation and value and logs the hue. Generate
 * is a coroutine that regenerates the palette twenty times and saves a screenshot of each.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwatchScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Color color;
        ColorUtility.TryParseHtmlString("#1C00FC", out color);
        Color.RGBToHSV(color, out var h, out var s, out var v);

        Debug.Log(h);
    }

    System.Collections.IEnumerator Generate()
    {

        for (int i = 0; i < 20; i++)
        {
            ColourPaletteSprite.GeneratePalette();


            // Two end-of-frame waits let the new palette render before the capture.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            ScreenCapture.CaptureScreenshot(Application.dataPath + "/Images/ColourPalettes/palette_" + i + ".png");

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

        }
    }
}
