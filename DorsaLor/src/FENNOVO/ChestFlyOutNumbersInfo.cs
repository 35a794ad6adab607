/*
 * Formats a chest drop count as a "+N" label and picks the fly-out text and shadow colors by drop
 * type, then delegates to the base FlyOutNumbersInfo setup. Unicoins get their own color pair;
 * crystals and every other drop type share the crystal colors.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class ChestFlyOutNumbersInfo : FlyOutNumbersInfo
    {
        public void SetupChestFlyOutNumbersInfo(DropChests.DropType dropType, int count)
        {
            // A count of 5 gives the label "+5".
            string cnt = "+" + count;
            switch (dropType)
            {
                case DropChests.DropType.Crystals:
                    SetupFlyOutNumbersInfo(GUIColors.CHEST_TEXT_APPIRE_TEXT_CRISTALS,
                                           GUIColors.CHEST_TEXT_APPIRE_TEXT_CRISTALS_SECOND,
                                           cnt);
                    break;
                case DropChests.DropType.Unicoins:
                    SetupFlyOutNumbersInfo(GUIColors.CHEST_TEXT_APPIRE_TEXT_UNNICOINTS,
                                           GUIColors.CHEST_TEXT_APPIRE_TEXT_UNNICOINTS_SECOND,
                                           cnt);
                    break;
                default:
                    SetupFlyOutNumbersInfo(GUIColors.CHEST_TEXT_APPIRE_TEXT_CRISTALS,
                                           GUIColors.CHEST_TEXT_APPIRE_TEXT_CRISTALS_SECOND,
                                           cnt);
                    break;
            }
        }
    }
}
