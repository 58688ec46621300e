/*
 * Unit checks for library helpers: the LCG_Random generator, extension methods on components,
 * collections, colours, System.Random and vectors, FancyMonoBehaviour's per-message delegates, and
 * TMP_DigitValidator. Most tests need no scene, and the lifecycle test steps the host once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Headless;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryCallTests : SceneTest
{
    [Fact]
    public void LcgRepeatsItsSequenceAndNextMaxStaysBelowMax()
    {
        var lcg = new LCG_Random(0);
        // Outputs can exceed int.MaxValue, as 3519870697 does, hence long. Value(seed) equals the
        // first Next of a generator with that seed.
        Assert.Equal(new long[] { 1013904223, 1196435762, 3519870697 }, new[] { lcg.Next(), lcg.Next(), lcg.Next() });
        Assert.Equal(1013904223, LCG_Random.Value(0));
        var a = new LCG_Random(7);
        var b = new LCG_Random(7);
        var draws = Enumerable.Range(0, 200).Select(_ => a.Next(5)).ToList();
        // Same-seeded generators give the same 200 draws. Next(5) covers exactly 0 to 4 and never
        // reaches 5.
        Assert.Equal(draws, Enumerable.Range(0, 200).Select(_ => b.Next(5)));
        Assert.Equal(new long[] { 0, 1, 2, 3, 4 }, draws.Distinct().OrderBy(x => x));
    }

    [Fact]
    public void ExtensionsGetAddPickTintFormatAndOffset()
    {
        var go = new GameObject("Target");
        var image = go.AddOrGetComponent<Image>();
        // AddOrGetComponent returns the existing Image instead of adding a second one, adds a
        // missing CanvasGroup, and can be called on a component as well as a GameObject.
        Assert.Same(image, image.AddOrGetComponent<Image>());
        Assert.NotNull(image.AddOrGetComponent<CanvasGroup>());

        var set = new[] { "a", "b", "c", "d" };
        // With a given Random, the pick is index Next(0, 4) of the four items, so same-seeded
        // generators agree. Without one, 100 draws reach all four.
        Assert.Equal(set[new System.Random(3).Next(0, 4)], set.RandomElement(new System.Random(3)));
        Assert.Equal(set, Enumerable.Range(0, 100).Select(_ => set.RandomElement()).Distinct().OrderBy(s => s));

        image.color = Color.red;
        image.SetAlpha(0.5f);
        // SetAlpha changes only alpha. ColourFormat writes the RGB as hex and leaves out the 0.2
        // alpha.
        Assert.Equal(new Color(1, 0, 0, 0.5f), image.color);
        Assert.Equal("<color=#FF0000>hi</color>", new Color(1, 0, 0, 0.2f).ColourFormat("hi"));
        // Range(2, 6) is 2 + 4·NextDouble from the same generator, and v3 adds z 0.
        Assert.Equal(2 + 4 * new System.Random(9).NextDouble(), new System.Random(9).Range(2, 6));
        Assert.Equal(new Vector3(1, 2, 0), new Vector2(1, 2).v3());
        var p = new Vector3Int(1, 1, 3);
        // Adjacent lists the four x/y neighbours in the order +y, −y, −x, +x and keeps z.
        Assert.Equal(new[] { new Vector3Int(1, 2, 3), new Vector3Int(1, 0, 3), new Vector3Int(0, 1, 3), new Vector3Int(2, 1, 3) }, p.Adjacent());
        Assert.Equal(p.Adjacent(), p.Adjacent(true).Take(4));
        // Adjacent(true) puts the diagonals after those four, and the eighth is (2,0,3), that is
        // +x and −y.
        Assert.Equal(new Vector3Int(2, 0, 3), p.Adjacent(true)[7]);
    }

    [Fact]
    public void RandomElementOfEmptySetThrows()
    {
        var empty = new List<int>();
        // An empty list throws IndexOutOfRangeException with or without a Random, and also when
        // the Random is null.
        Assert.Throws<IndexOutOfRangeException>(() => empty.RandomElement());
        Assert.Throws<IndexOutOfRangeException>(() => empty.RandomElement(new System.Random(1)));
        Assert.Throws<IndexOutOfRangeException>(() => empty.RandomElement(null));
    }

    [Fact]
    public void FancyMonoBehaviourPassesEachMessageToItsDelegate()
    {
        var go = new GameObject("Fancy");
        // The object starts inactive so that every callback is set before Awake runs, since Unity
        // runs Awake at once on AddComponent to an active object.
        go.SetActive(false);
        var f = go.AddComponent<FancyMonoBehaviour>();
        var log = new List<string>();
        f.AwakeCallback = () => log.Add("Awake");
        f.OnEnableCallback = () => log.Add("OnEnable");
        f.StartCallback = () => log.Add("Start");
        f.FixedUpdateCallback = () => log.Add("FixedUpdate");
        f.UpdateCallback = () => log.Add("Update");
        f.OnDisableCallback = () => log.Add("OnDisable");
        go.SetActive(true);
        Host.Step();
        go.SetActive(false);
        // Activating gives Awake and OnEnable, one step adds Start, FixedUpdate and Update in that
        // order, and deactivating gives OnDisable.
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "OnDisable" }, log);
    }

    [Fact]
    public void DigitValidatorPassesDigitsOnly()
    {
        var v = ScriptableObject.CreateInstance<TMP_DigitValidator>();
        string text = "";
        int pos = 0;
        Assert.Equal('7', v.Validate(ref text, ref pos, '7'));
        Assert.Equal(1, pos);
        foreach (var ch in "a-.٣ ")
            Assert.Equal('\0', v.Validate(ref text, ref pos, ch));
        Assert.Equal(1, pos);
    }
}
