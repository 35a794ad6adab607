/*
 * Static random helper: a seeded generator whose state is the public static seed, plus a chance
 * roll whose odds grow after each miss.
 */
using UnityEngine;

/// <summary>
/// Cветлый генератор
/// </summary>
public class SunnyRandom{

    public static long seed = 2147483647;
    private static long a = 16807;
    private static long c = 16807;
    private static long m = 127773;    
    /// <summary>
    /// Получить действительное в границах
    /// </summary>
    /// <param name="valueMin">от</param>
    /// <param name="valueMax">до</param>
    public static float GetRandom(int valueMin, int valueMax)
    {
        var _seed = a * seed + c;
        // Truncating division yields the remainder by m, which can be negative; Abs keeps the
        // fraction in [0, 1).
        seed = _seed - (_seed / m) * m;
        var val = Mathf.Abs(seed);
        var f_val = (float)val / m;
        // A max of 1 returns the raw fraction whatever valueMin is; otherwise the scaled value is
        // truncated, so 0.5 with bounds 2 and 10 gives 6.
        if(valueMax == 1)
        {
            return f_val;
        }
        else
        {
            f_val = f_val * (valueMax - valueMin) + valueMin;
            return (long)f_val;
        }
    }
    /// <summary>
    /// Исходя из предыдущей
    /// </summary>
    public static float GetRandom(long _seed)
    {
        seed = _seed;
        return GetRandom(0, 1);
    }
    /// <summary>
    /// Преуменьшение вероятности
    /// </summary>
    public static bool TryToDropRandom(float chance, ref float currentChance, float baseValue)
    {
        // Uses UnityEngine.Random, not the seed. With baseValue 9 and currentChance 2, a hit comes
        // about one time in five.
        float hit = Random.value * (baseValue + 1);
        if (hit >= currentChance)
        {
            currentChance += chance;
            return false;                        
        }
        else
        {
            currentChance -= 1;
            return true;
        }
    }
}
