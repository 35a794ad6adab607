/*
 * Plist formats: Auto, Binary or Xml, with Auto as default.
 */
using UnityEngine;
namespace PlayerPrefsEditor
{
    public enum plistType
    {
        Auto,
        Binary,
        Xml,
    }
}
