/*
 * Wraps System.Random, seeded from a new GUID's hash, and scales NextDouble into [0, max) as a
 * double or a float.
 */
using System;

public class RandGenerator
{
    private readonly Random _random;

    public RandGenerator()
    {
        _random = new Random(Guid.NewGuid().GetHashCode());
    }

    public double Next(double max)
    {
        return _random.NextDouble()*max;
    }

    public float NextF(float max)
    {
        double rand = _random.NextDouble() * max;
        return (float)rand;
    }
}
