/*
 * Produces evenly spread values by seeding once from UnityEngine.Random and then stepping a base-2
 * radical-inverse sequence on every call.
 */
using UnityEngine;

public class QuasiRandom
{
    public QuasiRandom()
    {
        rnd = -1f;
    }

    /// <summary>
    /// Example with p = 2: 0.25 gives n = 1, w = 0.5, result 0.75; 0.5 gives n = 2, w = -0.25,
    /// result 0.25.
    /// </summary>
    float FastRadicalInverse(float x, float p)
    {
        float n = Mathf.Max(Mathf.Floor(-Mathf.Log(1f - x) / Mathf.Log(p)), 0f) + 1f;

        float v = Mathf.Pow(p, n);
        float w = (p + 1f - v) / v;

        return Mathf.Clamp01(x + w);
    }

    public float Range(float min, float max)
    {
        if (rnd < 0f)
            rnd = Random.Range(0f, 1f);

        rnd = FastRadicalInverse(rnd, 2f);

        return Mathf.Lerp(min, max, rnd);
    }

    public int Range(int min, int max)
    {
        return Mathf.Min(min + Mathf.FloorToInt(Range(0f, 1f) * (max - min)), max - 1);
    }

	float rnd;
}
