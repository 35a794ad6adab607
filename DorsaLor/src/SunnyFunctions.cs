/*
 * Static math helpers: Manhattan distance and per-axis closeness, Bernstein-form Bezier points of
 * degree two to four, a grid path finder, duration rounding in seconds, a sine easing curve and
 * fixed-point number formatting. The methods are independent and share no state apart from the two
 * static fields used by the sine curve.
 */
using UnityEngine;

public class SunnyFunctions
{
    public static float Sqr(float a)
    {
        return a * a;
    }

    /// <summary>
    /// Sums the per-axis absolute differences (Manhattan distance), not the Euclidean length;
    /// (0,0,0) to (1,2,-3) gives 6.
    /// </summary>
    public static float Vector3Distance(Vector3 a, Vector3 b)
    {
        return  Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z);
    }

    /// <summary>
    /// True only when every axis differs by at most gresh, inclusive; (0,0,0) and (0.5,0.5,0.5)
    /// pass with gresh 0.5.
    /// </summary>
    public static bool IsVector3Close(Vector3 a, Vector3 b, float gresh)
    {
        return  Mathf.Abs(a.x - b.x) <= gresh && Mathf.Abs(a.y - b.y) <= gresh && Mathf.Abs(a.z - b.z) <= gresh;
    }

    /// <summary>
    /// Quadratic Bezier in Bernstein form, with t not clamped. t=0 gives p0, t=1 gives p2, and
    /// t=0.5 gives 0.25·p0 + 0.5·p1 + 0.25·p2.
    /// </summary>
    public static Vector3 GetBeziePoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        return (1.0f - t) * (1.0f - t) * p0 + 2 * t * (1.0f - t) * p1 + t * t * p2;
    }

    /// <summary>
    /// Cubic form with weights 1, 3, 3, 1; the curve passes through p0 and p3 but not the middle
    /// points.
    /// </summary>
    public static Vector3 GetBeziePoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        return (1.0f - t) * (1.0f - t) * (1.0f - t) * p0 +
            3 * t * (1.0f - t) * (1.0f - t) * p1 +
            3 * t * t * (1.0f - t) * p2 +
            t * t * t * p3;
    }

    /// <summary>
    /// Quartic form with weights 1, 4, 6, 4, 1; the scalar overload below uses the same weights.
    /// </summary>
    public static Vector3 GetBeziePoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, float t)
    {
        return (1.0f - t) * (1.0f - t) * (1.0f - t) * (1.0f - t) * p0 +
            4 * t * (1.0f - t) * (1.0f - t) * (1.0f - t) * p1 +
            6 * t * t * (1.0f - t) * (1.0f - t) * p2 +
            4 * t * t * t * (1.0f - t) * p3 +
            t * t * t * t * p4;
    }

    public static float GetBeziePoint(float p0, float p1, float p2, float p3, float p4, float t)
    {
        return (1.0f - t) * (1.0f - t) * (1.0f - t) * (1.0f - t) * p0 +
            4 * t * (1.0f - t) * (1.0f - t) * (1.0f - t) * p1 +
            6 * t * t * (1.0f - t) * (1.0f - t) * p2 +
            4 * t * t * t * (1.0f - t) * p3 +
            t * t * t * t * p4;
    }

    public static sVector2[] GetShortestWay(ushort[,] board, ushort wall, sVector2 start, sVector2 finish)
    {
        // The board is taken as square: its side is the rounded square root of its cell count, so
        // the board passed in must be square.
        int size = (int)(Mathf.Sqrt(board.Length) + 0.5f);

        int[,] matr = new int[size, size];

        // Wave labels: 0 means unvisited, the start gets 1, and each ring outward gets one more.
        // The start itself is not tested against the wall mask.
        matr[(int)start.x, (int)start.y] = 1;

        bool flag = true;
        ushort d = 0;
        bool finish_find = false;

        // Breadth-first wavefront. Each pass turns the open neighbours of cells labelled d into
        // d+1, until a pass adds nothing or a cell next to the finish is reached.
        while (flag && !finish_find)
        {
            d++;
            flag = false;
            for (int i = 0; i < size; i++)
            {
                if (finish_find)
                    break;
                for (int j = 0; j < size; j++)
                {
                    if (matr[i, j] == d)
                    {
                        // The finish is labelled as soon as a neighbour reaches it, without
                        // testing the finish's own wall bits.
                        if (Mathf.Abs(finish.x - i) + Mathf.Abs(finish.y - j) == 1)
                        {
                            matr[(int)finish.x, (int)finish.y] = d + 1;
                            finish_find = true;
                            break;
                        }
                        // A cell is open when it shares no bits with the wall mask.
                        if (i != 0 && matr[i - 1, j] == 0 && (board[i - 1, j] & wall) == 0)
                        {
                            matr[i - 1, j] = d + 1;
                            flag = true;
                        }
                        if (i != size - 1 && matr[i + 1, j] == 0 && (board[i + 1, j] & wall) == 0)
                        {
                            matr[i + 1, j] = d + 1;
                            flag = true;
                        }
                        if (j != 0 && matr[i, j - 1] == 0 && (board[i, j - 1] & wall) == 0)
                        {
                            matr[i, j - 1] = d + 1;
                            flag = true;
                        }
                        if (j != size - 1 && matr[i, j + 1] == 0 && (board[i, j + 1] & wall) == 0)
                        {
                            matr[i, j + 1] = d + 1;
                            flag = true;
                        }
                    }
                }
            }
        }

        if (!finish_find)    //Пути не существует.
            return null;

        // The finish label equals the path length with both ends included. Start (0,0) and finish
        // (0,2) on an open board label (0,1) as 2 and the finish as 3, giving a 3-cell path.
        d++;

        sVector2[] path = new sVector2[d];

        d--;

        path[d] = new sVector2(finish.x, finish.y);

        // Walks back from the finish. path[d] holds label d+1, so its predecessor is a neighbour
        // labelled d, and path[0] ends on the start's label 1.
        for (; d != 0; d--)
        {
            int count = 0;
            bool flag_find = false;
            if (path[d].x != 0 && matr[path[d].x - 1, path[d].y] == d)
                count++;
            if (path[d].x != size - 1 && matr[path[d].x + 1, path[d].y] == d)
                count++;
            if (path[d].y != 0 && matr[path[d].x, path[d].y - 1] == d)
                count++;
            if (path[d].y != size - 1 && matr[path[d].x, path[d].y + 1] == d)
                count++;

            // When several neighbours qualify, one is picked at random, so equal-length paths vary
            // between calls. The checks below count matches in the order -x, +x, -y, +y and take
            // the num-th one.
            int num = (int)SunnyRandom.GetRandom(0, count);
            int count1 = 0;

            if (path[d].x != 0 && matr[path[d].x - 1, path[d].y] == d)
            {
                if (count1 == num)
                {
                    path[d - 1] = new sVector2((short)(path[d].x - 1), path[d].y);
                    flag_find = true;
                }
                else
                    count1++;
            }
            if (!flag_find)
            {
                if (path[d].x != size - 1 && matr[path[d].x + 1, path[d].y] == d)
                {
                    if (count1 == num)
                    {
                        path[d - 1] = new sVector2((short)(path[d].x + 1), path[d].y);
                        flag_find = true;
                    }
                    else
                        count1++;
                }
                if (!flag_find)
                {
                    if (path[d].y != 0 && matr[path[d].x, path[d].y - 1] == d)
                    {
                        if (count1 == num)
                        {
                            path[d - 1] = new sVector2(path[d].x, (short)(path[d].y - 1));
                            flag_find = true;
                        }
                        else
                            count1++;
                    }
                    if (!flag_find)
                    {
                        if (path[d].y != size - 1 && matr[path[d].x, path[d].y + 1] == d)
                        {
                            if (count1 == num)
                            {
                                path[d - 1] = new sVector2(path[d].x, (short)(path[d].y + 1));
                                flag_find = true;
                            }
                            else
                                count1++;
                        }
                    }
                }
            }
        }
        return path;
    }

    /// <summary>
    /// Rounds a seconds value up at one unit below the largest whole unit present; 90061 s (1 d 1 h
    /// 1 min 1 s) gives 26 h = 93600. The extra unit is added even on exact values, so 7200 returns
    /// 7260. Values under an hour, and negative values, come back unchanged.
    /// </summary>
    public static int ConvertTimeToShortForm(int time)
    {
        int week = time / 604800;
        if (week > 0)
        {
            time -= week * 3600 * 24 * 7;
            int day = time / 86400;
            return (week * 7 + (day + 1)) * 24 * 3600;
        }
        int day1 = time / 86400;
        if (day1 > 0)
        {
            time -= day1 * 3600 * 24;
            int hour = time / 3600;
            return (day1 * 24 + (hour + 1)) * 3600;
        }
        int hour1 = time / 3600;
        if (hour1 > 0)
        {
            time -= hour1 * 3600;
            int minutes = time / 60;
            return (hour1 * 60 + minutes + 1) * 60;
        }
        return time;
    }

    /// <summary>
    /// Truncates to the largest whole unit: 90061 gives 86400 and 3599 gives 3540. A value under a
    /// minute is returned as is.
    /// </summary>
    public static int ConvertTimeToSingleForm(int time)
    {
        int week = time / 604800;
        if (week > 0)
            return week * 24 * 7 * 3600;
        int day = time / 86400;
        if (day > 0)
            return day * 24 * 3600;
        int hour = time / 3600;
        if (hour > 0)
            return hour * 3600;
        int minutes = time / 60;
        if (minutes > 0)
            return minutes * 60;
        return time;
    }

    /// <summary>
    /// Rounds up to the largest whole unit, adding one only when a remainder is left: 90061 gives
    /// 172800, 86400 stays 86400, and 61 gives 120.
    /// </summary>
    public static int ConvertTimeToLongSingleForm(int time)
    {
        int week = time / 604800;
        if (week > 0)
        {
            time -= week * 24 * 7 * 3600;
            if (time > 0)
                week++;
            return week * 24 * 7 * 3600;
        }
        int day = time / 86400;
        if (day > 0)
        {
            time -= day * 24 * 3600;
            if (time > 0)
                day++;
            return day * 24 * 3600;
        }
        int hour = time / 3600;
        if (hour > 0)
        {
            time -= hour * 3600;
            if (time > 0)
                hour++;
            return hour * 3600;
        }
        int minutes = time / 60;
        if (minutes > 0)
        {
            time -= minutes * 60;
            if (time > 0)
                minutes++;
            return minutes * 60;
        }
        return time;
    }

    /// <summary>
    /// Whole days, truncated toward zero.
    /// </summary>
    public static int GetDays(int time)
    {
        return time / 86400;
    }

    private static float SinAnimationAngle = 2.3561945f;
    /// <summary>
    /// Static initializers run in textual order, so the angle is set before this divisor is
    /// computed from it.
    /// </summary>
    private static float SinAnimationScale = 1.0f / Mathf.Sin(SinAnimationAngle);

    /// <summary>
    /// Scaled so t=0 gives 0 and t=1 gives 1. Because the angle exceeds π/2, the curve peaks above
    /// 1 at t = (π/2)/SinAnimationAngle and then falls back to 1, giving an overshoot.
    /// </summary>
    public static float GetSinScaleFromTime(float t)
    {
        return Mathf.Sin(SinAnimationAngle * t) * SinAnimationScale;
    }

    /// <summary>
    /// value is fixed-point, with ElementBase.Precision units per whole. Positive results carry a
    /// leading +, while zero and negatives do not. The precision argument is only compared against
    /// 100.
    /// </summary>
    public static string GetStringFromRoundedFloat(int value, int precision)
    {
        string str = null;

        int valueToInfo = value / ElementBase.Precision;
        // The fraction is taken as absolute, because the sign already shows in the integer part,
        // except when that part is 0.
        int valueToInfoAdditional = Mathf.Abs(value % ElementBase.Precision);

        if (valueToInfoAdditional != 0)
        {
            if (precision >= 100)
            {
                // With precision of 100 or more, a fraction ending in 0 drops that last digit and
                // skips the padding.
                int beforeDeletingPrecision = valueToInfoAdditional % 10;

                if (beforeDeletingPrecision == 0)
                {
                    if (value > 0)
                    {
                        str = StringBuffer.GetConcatString("+", valueToInfo.ToString(), ".", (valueToInfoAdditional / 10).ToString());
                    }
                    else
                    {
                        // Integer division gives 0 for values just below zero, so the minus sign
                        // is written out explicitly.
                        str = StringBuffer.GetConcatString(valueToInfo == 0 ? "-0" : valueToInfo.ToString(), ".", (valueToInfoAdditional / 10).ToString());
                    }

                    return str;
                }
            }

            if (value > 0)
            {
                // The fraction is padded with leading zeros to one digit fewer than Precision has.
                str = StringBuffer.GetConcatString("+", valueToInfo.ToString(), ".", valueToInfoAdditional.ToString().PadLeft(ElementBase.Precision.ToString().Length - 1, '0'));
            }
            else
            {
                str = StringBuffer.GetConcatString(valueToInfo == 0 ? "-0" : valueToInfo.ToString(), ".", valueToInfoAdditional.ToString().PadLeft(ElementBase.Precision.ToString().Length - 1, '0'));
            }

            return str;
        }
        else
        {
            if (value > 0)
            {
                str = StringBuffer.GetConcatString("+", valueToInfo.ToString());
            }
            else
            {
                str = valueToInfo.ToString();
            }

            return str;
        }
    }
}
