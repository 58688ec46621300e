/*
 * Builds one shared colour palette from a single hue and applies it to every enabled instance of
 * this component. GeneratePalette picks a new hue at least 0.1 away from the previous one.
 * SetPalette then seeds a generator with that hue and derives the primary, secondary and tertiary
 * colour families from it. It rejects hues whose secondary or tertiary lands near 0.67, repaints
 * all registered instances and calls FancyQualitySettings.SaveSettings. Instances join a static
 * list in OnEnable and leave it in OnDisable. In Update, an instance creates a palette if none
 * exists yet and repaints itself whenever its colour entry changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ColourPaletteSprite : MonoBehaviour
{
    public enum ColourType
    {
        Primary,
        Secondary,
        Tertiary,
        SecondaryAlpha,
        SecondaryBeta,
        TertiaryAlpha,
        TertiaryBeta,
        PrimaryAlpha,
        PrimaryBeta,
        SecondaryDark,
        TertiaryDark,
    }

    public ColourType Colour;
    private Color CachedColour;

    /// <summary>
    /// Holds the enabled instances, so SetPalette can repaint each of them at once.
    /// </summary>
    private static List<ColourPaletteSprite> AllSprites = new List<ColourPaletteSprite>();

    public static Dictionary<ColourType, Color> Colours = new Dictionary<ColourType, Color>();
    public static float ColourHValue = 0;

    public static float GeneratePalette()
    {
        // Adding a roll in [0.1, 0.9] to the previous hue and wrapping it keeps the new hue at
        // least 0.1 away from the old one around the wheel. For example, a previous hue of 0.95
        // plus a roll of 0.3 gives 1.25 % 1 = 0.25.
        float H = (UnityEngine.Random.Range(0.1f, 0.9f) + ColourHValue) % 1f;

        SetPalette(H);
        return H;
    }

    public static void SetPalette(float H)
    {
        // The seed comes from the hue, so the same H always gives the same offsets and the same
        // swap decision below. An H of 0.5 gives a seed of about 1073741823.
        System.Random random = new System.Random((int) (H * int.MaxValue));
        float SecondaryOffset = (float) random.Range(0.1, 0.3);
        float AlphaOffset = (float) random.Range(0.02, 0.04);
        float OceanH = 0.67f;

        // If the secondary hue falls within 0.1 of OceanH, the palette is rolled again. The nested
        // GeneratePalette call runs SetPalette itself, so this call returns without writing
        // anything. For example, H = 0.45 with an offset of 0.2 gives 0.65, which is 0.02 from
        // 0.67, so it is rejected.
        if (Mathf.Abs(H + SecondaryOffset - OceanH) < 0.1)
        {
            GeneratePalette();
            return;
        }
            if (Mathf.Abs(FixRange(H - SecondaryOffset) - OceanH) < 0.1)
        {
            GeneratePalette();
            return;
        }

        // The hue is stored only once it has been accepted, so the next GeneratePalette offsets
        // from the palette actually shown.
        ColourHValue = H;

        // The primary family is dark (value 0.3) at full saturation. Its Alpha and Beta variants
        // shift the hue by plus and minus AlphaOffset.
        Colours[ColourType.Primary] = Color.HSVToRGB(H, 1f, 0.3f);
        Colours[ColourType.PrimaryAlpha] = Color.HSVToRGB(FixRange(H + AlphaOffset), 1f, 0.3f);
        Colours[ColourType.PrimaryBeta] = Color.HSVToRGB(FixRange(H - AlphaOffset), 1f, 0.3f);

        Colours[ColourType.Secondary] = Color.HSVToRGB(FixRange(H + SecondaryOffset), 1f, 1f);
        Colours[ColourType.SecondaryAlpha] = Color.HSVToRGB(FixRange(H + SecondaryOffset + AlphaOffset), 1f, 1f);
        Colours[ColourType.SecondaryBeta] = Color.HSVToRGB(FixRange(H + SecondaryOffset - AlphaOffset), 1f, 1f);
        // The Dark variants keep the hue of their family but use 0.8 saturation and 0.5 value.
        Colours[ColourType.SecondaryDark] = Color.HSVToRGB(FixRange(H + SecondaryOffset), 0.8f, 0.5f);

        Colours[ColourType.Tertiary] = Color.HSVToRGB(FixRange(H - SecondaryOffset), 1f, 1f);
        Colours[ColourType.TertiaryAlpha] = Color.HSVToRGB(FixRange(H - SecondaryOffset + AlphaOffset), 1f, 1f);
        Colours[ColourType.TertiaryBeta] = Color.HSVToRGB(FixRange(H - SecondaryOffset - AlphaOffset), 1f, 1f);
        Colours[ColourType.TertiaryDark] = Color.HSVToRGB(FixRange(H - SecondaryOffset), 0.8f, 0.5f);

        // The secondary and tertiary families trade places half the time, decided by the seeded
        // generator, so the choice is fixed for a given H.
        if (random.NextDouble() < 0.5)
        {
            Swap(ColourType.Secondary, ColourType.Tertiary);
            Swap(ColourType.SecondaryAlpha, ColourType.TertiaryAlpha);
            Swap(ColourType.SecondaryBeta, ColourType.TertiaryBeta);
            Swap(ColourType.SecondaryDark, ColourType.TertiaryDark);
        }

        AllSprites.ForEach(item => {
            item.UpdateColour();
        });

        FancyQualitySettings.SaveSettings();
    }

    /// <summary>
    /// Wraps a hue into [0, 1] by adding or subtracting whole turns, so -0.15 becomes 0.85 and 1.2
    /// becomes 0.2. The endpoints 0 and 1 are left unchanged.
    /// </summary>
    private static float FixRange(float val)
    {
        while (val < 0 || val > 1)
        {
            if (val < 0)
            {
                val++;
            }

            if (val > 1)
            {
                val--;
            }
        }

        return val;
    }

    /// <summary>
    /// Both keys must already be in Colours, and SetPalette fills all of them just before swapping.
    /// </summary>
    private static void Swap(ColourType a, ColourType b)
    {
        Color cA = Colours[a];
        Colours[a] = Colours[b];
        Colours[b] = cA;
    }

    void OnEnable()
    {
        // Registers the instance so later palette changes reach it, and paints it at once if a
        // palette already exists.
        AllSprites.Add(this);
        UpdateColour();
    }

    void OnDisable()
    {
        AllSprites.Remove(this);
    }


    /// <summary>
    /// Copies the palette colour onto each supported component present on this object: sprite,
    /// TextMesh Pro text, particle material, UI image and trail. Each component keeps its own
    /// alpha. Before any palette exists, nothing changes. Caching the colour stops Update from
    /// repainting every frame.
    /// </summary>
    private void UpdateColour()
    {
        if (Colours.ContainsKey(Colour))
        {
            Color c = Colours[Colour];

            SpriteRenderer sr = GetComponent<SpriteRenderer>();

            if (sr != null)
            {
                sr.color = c.SetAlpha(sr.color.a);
            }

            TMP_Text textMesh = GetComponent<TMP_Text>();

            if (textMesh != null)
            {
                textMesh.color = c.SetAlpha(textMesh.color.a);
            }

            ParticleSystem particles = GetComponent<ParticleSystem>();

            if (particles)
            {
                Renderer particleRender = particles.GetComponent<Renderer>();
                particleRender.material.color = c.SetAlpha(particleRender.material.color.a);
            }

            Image img = GetComponent<Image>();

            if (img != null)
            {
                img.color = c.SetAlpha(img.color.a);
            }

            TrailRenderer trail = GetComponent<TrailRenderer>();

            if (trail != null)
            {
                trail.startColor = c.SetAlpha(trail.startColor.a);
                trail.endColor = c.SetAlpha(trail.endColor.a);
            }

            CachedColour = c;
        }
    }

    void Update()
    {
        // The first Update of any instance creates the palette when none has been generated yet.
        if (Colours.Count == 0)
        {
            GeneratePalette();
        }

        // Repaints when this colour is missing from the palette or differs from the colour last
        // applied.
        if (!Colours.TryGetValue(Colour, out Color c) || c != CachedColour)
        {
            UpdateColour();
        }
    }

}
