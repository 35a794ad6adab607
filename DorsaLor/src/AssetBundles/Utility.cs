/*
 * Maps the running Unity player platform to a folder-style name, in two variants: one keeps each
 * desktop player separate, the other groups desktop players under one shared name. Both public
 * methods read Application.platform at call time and return null for any platform not listed, for
 * example the editor, so callers must handle null.
 */
using UnityEngine;


namespace AssetBundles
{
    public class Utility
    {


        public const string AssetBundlesOutputPath = "AssetBundles";

        public static string GetPlatformName()
        {
            return GetPlatformForAssetBundles(Application.platform);
        }

        public static string GetPlatformNameForAssets()
        {
            return GetPlatformForAssetBundlesForAssets(Application.platform);
        }

        /// <summary>
        /// Only the five listed players get a name; a Linux player falls to the default and gets
        /// null here, unlike the asset variant below.
        /// </summary>
        static private string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                default:
                    return null;
            }
        }

        static private string GetPlatformForAssetBundlesForAssets(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                // Windows, OSX and Linux players share one result, so every desktop build resolves
                // to the same "Standalone" name.
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.LinuxPlayer:
                    return "Standalone";
                default:
                    return null;
            }
        }
    }
}
