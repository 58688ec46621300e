/*
 * Tests the shared colour palette held in static state on ColourPaletteSprite. Tint builds a
 * component of type T and tags it with a palette slot, and Slot gives the colour that component is
 * expected to show. SetPalette or GeneratePalette then recolours every tagged component, and the
 * facts compare each one with its slot entry, keeping its own alpha. They also check that
 * re-setting the same hue reproduces the palette and that some hues are moved so that the side
 * colours stay away from hue 0.67. The last fact checks that a component enabled after a change
 * still picks up the palette, and that a label shows its slot as hex on the next step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Headless;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using P = ColourPaletteSprite;

public class PaletteTests : SceneTest
{
    /// <summary>
    /// Each target starts white with the given alpha, so after SetPalette only the RGB should
    /// change. A trail gets its alpha only on its end colour, and a particle system gets it on its
    /// renderer's material.
    /// </summary>
    static T Tint<T>(P.ColourType slot, float alpha) where T : Component
    {
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        c.gameObject.AddComponent<P>().Colour = slot;
        var white = new Color(1, 1, 1, alpha);
        if (c is SpriteRenderer s) s.color = white;
        if (c is Graphic g) g.color = white;
        if (c is TrailRenderer t) t.endColor = white;
        if (c is ParticleSystem) c.GetComponent<Renderer>().material.color = white;
        return c;
    }

    /// <summary>
    /// Reads the palette entry at call time, so it must be called after SetPalette to give the
    /// expected colour.
    /// </summary>
    static Color Slot(P.ColourType slot, float alpha) => P.Colours[slot].SetAlpha(alpha);

    [Fact]
    public void SetPaletteTintsEachTargetKeepingItsAlpha()
    {
        var sprite = Tint<SpriteRenderer>(P.ColourType.Primary, 0.5f);
        var text = Tint<TextMeshProUGUI>(P.ColourType.Secondary, 0.25f);
        var image = Tint<Image>(P.ColourType.Tertiary, 0.75f);
        var trail = Tint<TrailRenderer>(P.ColourType.SecondaryDark, 0f);
        var fx = Tint<ParticleSystem>(P.ColourType.PrimaryBeta, 0.4f).GetComponent<Renderer>();
        P.SetPalette(0.2f);
        Assert.Equal(0.2f, P.ColourHValue);
        // Hue 0.2 puts the primary slot at HSV(0.2, 1, 0.3).
        Assert.Equal(Color.HSVToRGB(0.2f, 1f, 0.3f), P.Colours[P.ColourType.Primary]);
        Assert.Equal(Slot(P.ColourType.Primary, 0.5f), sprite.color);
        Assert.Equal(Slot(P.ColourType.Secondary, 0.25f), text.color);
        Assert.Equal(Slot(P.ColourType.Tertiary, 0.75f), image.color);
        // The trail's start colour gets full alpha and its end colour keeps the 0 alpha it was
        // given.
        Assert.Equal((Slot(P.ColourType.SecondaryDark, 1f), Slot(P.ColourType.SecondaryDark, 0f)), (trail.startColor, trail.endColor));
        Assert.Equal(Slot(P.ColourType.PrimaryBeta, 0.4f), fx.material.color);
    }

    [Fact]
    public void SameHueSamePaletteAndSidesNearOceanReRolled()
    {
        P.SetPalette(0.2f);
        // The copy is needed because GeneratePalette and SetPalette change the same dictionary in
        // place.
        var first = new Dictionary<P.ColourType, Color>(P.Colours);
        P.GeneratePalette();
        Assert.NotEqual(first[P.ColourType.Primary], P.Colours[P.ColourType.Primary]);
        P.SetPalette(0.2f);
        Assert.Equal(first, P.Colours);

        // For each of these hues the test expects a different stored hue. Primary is still built
        // from the stored hue, and the secondary and tertiary hues stay at least 0.1 from 0.67.
        foreach (var h in new[] { 0.47f, 0.87f, 0f })
        {
            P.SetPalette(h);
            Assert.NotEqual(h, P.ColourHValue);
            Assert.Equal(Color.HSVToRGB(P.ColourHValue, 1f, 0.3f), P.Colours[P.ColourType.Primary]);
            foreach (var side in new[] { P.ColourType.Secondary, P.ColourType.Tertiary })
            {
                Color.RGBToHSV(P.Colours[side], out var hue, out _, out _);
                Assert.True(Math.Abs(hue - 0.67f) >= 0.1f);
            }
        }
    }

    [Fact]
    public void EnabledAfterChangeTakesCurrentPalette()
    {
        var image = Tint<Image>(P.ColourType.Tertiary, 0.75f);
        P.SetPalette(0.2f);
        // The image is inactive during the second SetPalette, so its colour has to come from
        // enabling it, not from the change itself.
        image.gameObject.SetActive(false);
        P.SetPalette(0.5f);
        image.gameObject.SetActive(true);
        Assert.Equal(Slot(P.ColourType.Tertiary, 0.75f), image.color);
    }

    [Fact]
    public void SwatchLabelShowsSlotHexAndSwatchSceneLogsHue()
    {
        var palette = Tint<TextMeshProUGUI>(P.ColourType.Tertiary, 1f);
        palette.gameObject.AddComponent<SwatchLabel>().Palette = palette.GetComponent<P>();
        new GameObject("Swatch").AddComponent<SwatchScene>();
        P.SetPalette(0.2f);
        // Writing the dictionary directly shows that the label reads the slot on the next step:
        // red becomes "#FF0000".
        P.Colours[P.ColourType.Tertiary] = Color.red;
        var log = new StringWriter();
        var stdout = Console.Out;
        // Console output is captured for one step to read the hue that SwatchScene writes. The
        // finally block restores stdout even if the step throws.
        Console.SetOut(log);
        try { Host.Step(); }
        finally { Console.SetOut(stdout); }
        Assert.Equal("#FF0000", palette.text);
        // Invariant culture keeps the parse from depending on the machine's decimal separator, and
        // the value is compared to 4 places.
        Assert.Equal(0.6852f, float.Parse(log.ToString().Trim(), System.Globalization.CultureInfo.InvariantCulture), 4);
    }
}
