using UnityEngine;
using System;

/**
 * A Linear Congruential Generator, which is useful for creating reproducible "random" numbers for generation.
 */
public class LCG_Random
{
    /// <summary>
    /// Standard 32-bit LCG constants: every result is in [0, 2^32), and the long type keeps a *
    /// _last from overflowing.
    /// </summary>
    private const long m = 4294967296;
    private const long a = 1664525;
    private const long c = 1013904223;

    private long _last;

    public LCG_Random()
    {
        // Seeding from the clock makes this constructor's sequence differ between runs; pass a
        // seed for a repeatable one.
        _last = System.DateTime.Now.Ticks % m;
    }

    public LCG_Random(long seed)
    {
        _last = seed;
    }

    /// <summary>
    /// Generates a new LCG random value
    /// </summary>
    /// <returns></returns>
    public long Next()
    {
        _last = (a * _last + c) % m;
        return _last;
    }

    /// <summary>
    /// Gets the next random value, less than maxValue. Uses an internal modulus
    /// </summary>
    /// <param name="maxValue"></param>
    /// <returns></returns>
    public long Next(long maxValue)
    {
        // maxValue must be positive. Zero throws, and a negative value gives a result that can be
        // negative.
        return Next() % maxValue;
    }

    /// <summary>
    /// Gets a random value for provided seed without incurring heap allocation.
    /// </summary>
    /// <param name="seed"></param>
    /// <returns></returns>
    public static long Value(int seed)
    {
        // A single stateless step from the seed, so equal seeds always give equal values. A
        // negative seed can give a negative result.
        return (a * seed + c) % m;
    }
}
