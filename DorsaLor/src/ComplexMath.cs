/*
 * Complex-number helpers for gesture matching. Each Vector2 is treated as x + iy, and an outline
 * is compared with a template by a normalized cyclic cross-correlation whose peak magnitude
 * measures similarity.
 */
using UnityEngine;

public static class ComplexMath 
{
    public static int c_vectorEqualizer = 26;

    /// <summary>
    /// Returns first times the conjugate of second; (1,2) and (3,4) give (1·3+2·4, 2·3−1·4) = (11,
    /// 2).
    /// </summary>
    public static Vector2 ScalarMul(Vector2 first, Vector2 second)
    {
        Vector2 result = new Vector2();
        result.x = first.x * second.x + first.y * second.y;
        result.y = first.y * second.x - first.x * second.y;
        return result;
    }

    /// <summary>
    /// Pairs outline[i] with template[(disp+i) mod template.Length], so disp rotates the template's
    /// start point.
    /// </summary>
    public static Vector2 ScalarOutlineMul(Vector2[] outline, Vector2[] template, int disp = 0)
    {
        Vector2 result = new Vector2();
        int templateDisp = disp;
        for (int i = 0; i < outline.Length; ++i)
        {
            result += ScalarMul(outline[i], template[templateDisp]);
            ++templateDisp;
            if (templateDisp >= template.Length)
            {
                templateDisp = 0;
            }
        }
        return result;
    }

    public static void NormICF(Vector2[] outline, Vector2[] template, Vector2[] icf)
    {
        // Dividing by the product of both norms keeps each magnitude at or below 1; icf.Length
        // sets how many shifts are tried.
        float normFactor = OutlineMagnitude(outline) * OutlineMagnitude(template);
        for (int disp = 0; disp < icf.Length; ++disp)
        {
            Vector2 icfVector = ScalarOutlineMul(outline, template, disp);
            icf[disp] = icfVector / normFactor;
        }
    }

    public static float OutlineMagnitude(Vector2[] outline)
    {
        float magnitude = 0.0f;
        for (int i = 0; i < outline.Length; ++i)
        {
            magnitude += outline[i].sqrMagnitude;
        }
        return Mathf.Sqrt(magnitude);
    }

    public static float MaxNormICF(Vector2[] icf)
    {
        // Starts at −2 so any squared magnitude wins; an empty array returns Sqrt(−2), which is
        // NaN.
        float max = -2.0f;
        float sqrMagnitude = 0.0f;
        for (int i = 0; i < icf.Length; ++i)
        {
            sqrMagnitude = icf[i].sqrMagnitude;
            if (sqrMagnitude > max)
            {
                max = sqrMagnitude;
            }
        }
        return Mathf.Sqrt(max);
    }

    public static int MaxFloatIndex(float[] param)
    {
        float max = -2.0f;
        int index = -1;
        for (int i = 0; i < param.Length; ++i)
        {
            if (max < param[i])
            {
                max = param[i];
                index = i;
            }
        }
        // Reads the threshold from ComplexOutline.m_Instance, so ComplexOutline.Init must run
        // first; an empty array also gives −1.
        if (max < ComplexOutline.m_Instance.c_maxICFThreshold)
        {
            index = -1;
        }
        return index;
    }
}
