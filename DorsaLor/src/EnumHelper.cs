/*
 * Converts a string to enum T by name, returning default(T) when it is null or not an exactly
 * defined name.
 */
using UnityEngine;
using System;

public static class EnumHelper
{
    public static T ParseEnum<T>(this string value)
    {
        if (value == null || !Enum.IsDefined(typeof(T), value))
        {
            return default(T);
        }

        return (T)Enum.Parse(typeof(T), value, true);
    }
}
