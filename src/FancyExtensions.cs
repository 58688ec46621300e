using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class FancyExtensions
{
    /// <summary>
    /// Utility wrapper for <code>GetComponent()</code> and <code>AddComponent()</code>.
    /// Version for Components which calls on the game object.
    /// </summary>
    /// <typeparam name="T">The type of the component</typeparam>
    /// <param name="c">The initial component which refers to the GameObject to operate on</param>
    /// <returns>The found or added component</returns>
    public static T AddOrGetComponent<T>(this Component c) where T : Component
    {
        return c.gameObject.AddOrGetComponent<T>();
    }

    /// <summary>
    /// Utility wrapper for <code>GetComponent()</code> and <code>AddComponent()</code>.
    /// </summary>
    /// <typeparam name="T">The type of the component</typeparam>
    /// <param name="obj">The GameObject to operate on</param>
    /// <returns>The found or added component</returns>
    public static T AddOrGetComponent<T>(this GameObject obj) where T : Component
    {
        T component = obj.GetComponent<T>();
        if (component == null)
            component = obj.AddComponent<T>();

        return component;
    }

    /// <summary>
    /// Generates a random element without a seed
    /// </summary>
    /// <typeparam name="T">The type of the items in the list</typeparam>
    /// <param name="set">An enumerable set to randomly select from</param>
    /// <returns></returns>
    public static T RandomElement<T>(this IEnumerable<T> set)
    {
        // Count and ElementAt can walk the sequence several times, so a lazy or changing sequence
        // may be enumerated more than once.
        if (set.Count() == 0)
        {
            throw new System.IndexOutOfRangeException("Random element called on empty list");
        }
        // Unity's integer Random.Range excludes the max, so a set of 3 gives an index of 0, 1 or
        // 2.
        return set.ElementAt(Random.Range(0, set.Count()));
    }

    /// <summary>
    /// Generates a random element using the provided random object if it is not null
    /// </summary>
    /// <typeparam name="T">The type of the items in the list</typeparam>
    /// <param name="set">An enumerable set to randomly select from</param>
    /// <param name="random">A random object to use to generate a random number</param>
    /// <returns></returns>
    public static T RandomElement<T>(this IEnumerable<T> set, System.Random random)
    {
        // A null generator falls back to Unity's global random, so results are only repeatable
        // when a generator is passed.
        if (random == null)
        {
            return set.RandomElement();
        }

        if (set.Count() == 0)
        {
            throw new System.IndexOutOfRangeException("Random element called on empty list");
        }

        // System.Random.Next excludes the upper bound, matching the overload above.
        return set.ElementAt(random.Next(0, set.Count()));
    }

    /// <summary>
    /// Sets the alpha value for an image directly. Useful for changing on a single image.
    /// </summary>
    /// <param name="image">An image</param>
    /// <param name="alpha">A value between 0 and 1 to set the alpha to</param>
    public static void SetAlpha(this Image image, float alpha)
    {
        var colour = image.color;
        colour.a = alpha;
        image.color = colour;
    }

    /// <summary>
    /// Sets only the alpha value
    /// </summary>
    /// <param name="colour">A colour</param>
    /// <param name="alpha">A value between 0 and 1 to set the alpha to</param>
    /// <returns></returns>
    public static Color SetAlpha(this Color colour, float alpha)
    {
        // Returns a new colour and leaves the original unchanged, since Color is a value type.
        return new Color(colour.r, colour.g, colour.b, alpha);
    }

    /// <summary>
    /// Wraps the text in a rich text colour tag built from the RGB only, so alpha is dropped. Red
    /// gives "&lt;color=#FF0000&gt;text&lt;/color&gt;".
    /// </summary>
    public static string ColourFormat(this Color colour, string text)
    {
        return $"<color=#{ColorUtility.ToHtmlStringRGB(colour)}>{text}</color>";
    }

    /// <summary>Produces a random value between min and max.</summary>
    public static double Range(this System.Random random, double min, double max)
    {
        // Scales NextDouble, which lies in [0, 1), so the result lies in [min, max). With min 2
        // and max 6, a draw of 0.5 gives 4.
        return random.NextDouble() * (max - min) + min;
    }

    /// <summary>
    /// Draws the lines of a Rect in the editor
    /// </summary>
    /// <param name="rect">A Rect</param>
    /// <param name="colour">A colour to draw the lines</param>
    public static void DebugDraw(this Rect rect, Color colour = default(Color))
    {
        Debug.DrawLine(rect.position, rect.position + new Vector2(rect.width, 0), colour);
        Debug.DrawLine(rect.position, rect.position + new Vector2(0, rect.height), colour);

        Debug.DrawLine(rect.position + new Vector2(rect.width, 0), rect.position + new Vector2(rect.width, rect.height), colour);
        Debug.DrawLine(rect.position + new Vector2(0, rect.height), rect.position + new Vector2(rect.width, rect.height), colour);
    }

    /// <summary>
    /// Offsets only in x and y, so z stays the same: 4 neighbours, or 8 with diagonals, each order
    /// fixed.
    /// </summary>
    public static List<Vector3Int> Adjacent(this Vector3Int vec, bool diagonals = false)
    {
        if (diagonals)
        {
            var withDiagonals = new List<Vector3Int>();
            withDiagonals.Add(vec + Vector3Int.up);
            withDiagonals.Add(vec + Vector3Int.down);
            withDiagonals.Add(vec + Vector3Int.left);
            withDiagonals.Add(vec + Vector3Int.right);
            withDiagonals.Add(vec + Vector3Int.up + Vector3Int.left);
            withDiagonals.Add(vec + Vector3Int.up + Vector3Int.right);
            withDiagonals.Add(vec + Vector3Int.down + Vector3Int.left);
            withDiagonals.Add(vec + Vector3Int.down + Vector3Int.right);
            return withDiagonals;
        }

        var neighbours = new List<Vector3Int>();
        neighbours.Add(vec + Vector3Int.up);
        neighbours.Add(vec + Vector3Int.down);
        neighbours.Add(vec + Vector3Int.left);
        neighbours.Add(vec + Vector3Int.right);
        return neighbours;
    }

    public static Vector3 v3(this Vector2 vector)
    {
        return new Vector3(vector.x, vector.y, 0);
    }
}
