/*
 * Reflection helpers that list every instance field of a type along with its base classes' fields,
 * and render a type name with its generic arguments and declaring types spelled out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityHeapEx {
    public static class TypeEx {
        /// <summary>
        /// Base-most fields come first. DeclaredOnly on each level reaches private base fields
        /// without listing any field twice.
        /// </summary>
        public static IEnumerable<FieldInfo> EnumerateAllFields( this Type type ) {
            Type baseType = type.BaseType;

            if( baseType != null )
            {
                foreach ( var field in baseType.EnumerateAllFields() )
                    yield return field;
            }
            foreach ( var field in type.GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly ) )
                yield return field;
        }

        public static string GetFormattedName( this Type type ) {
            var s = type.Name;

            s = s.Replace( "<", "(" ).Replace( ">", ")" );
            if( type.IsGenericType && !type.ContainsGenericParameters )  // e.g. Dictionary<int, string> or somthng.
                s += "(" + string.Join( ", ", type.GetGenericArguments().Select( GetFormattedName ).ToArray() ) + ")";
            // Nested types are prefixed with their declaring type's formatted name.
            if( type.IsNested )
                s = type.DeclaringType.GetFormattedName() + "." + s;
            return s;
        }
    }
}
