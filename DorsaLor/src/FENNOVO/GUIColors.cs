/*
 * Holds the game UI's shared palette as static Color fields and hex strings, and maps game values
 * to them: a unit's team tag, a chat bubble action, a scroll's rarity with the place it is drawn,
 * a character parameter type, and a latency in milliseconds. Each lookup method is a switch that
 * returns one of the fields, with a fallback such as white or DEFAULT for unlisted values. The
 * methods read the fields on each call, so fields that lack readonly can be reassigned by other
 * code and the change shows in every later lookup. The class keeps no other state.
 */
using DorsaLor;
using UnityEngine;

namespace FENNOVO
{
	public static class GUIColors
	{
        /// <summary>
        /// Public, static and not readonly, like many fields below, so any code can reassign it at
        /// runtime; only the readonly fields are fixed after type initialization.
        /// </summary>
        public static Color NEUTRAL = Color.white;

		public static Color ENEMY = new Color( 1, 0.28235295f, 0, 1 );
		public static Color FRIEND = new Color( 0.4862745f, 0.8235294f, 0.98039216f, 1 );
		public static Color MYCOLOR = new Color( 0.5058824f, 0.9529412f, 0.03137255f, 1 );
		public static Color DEFAULT = new Color( 1, 1, 1, 1 );
		public static Color HALF_DEFAULT = new Color( 1, 1, 1, 0.5f );  

		public static Color INVISIBLE = new Color(1,1,1,0);
		public static Color NON_INTER = new Color(0.5f, 0.5f, 0.5f, 1f);


		public static Color HEADER_COLOR = new Color(1, 0.60784316f, 0, 1);
		public static readonly Color RED_COLOR = new Color(1f, 0.31f, 0.23f, 1f);
		/// <summary>
		/// Built by calling an extension method on a packed unsigned literal rather than from float
		/// components; FromRGB takes a value without alpha and FromRGBA one with alpha.
		/// </summary>
		public static readonly Color UNFINISHED_BACKGROUND_COLOR = 0x8FB8E4U.FromRGB();	
		public static readonly Color STANDART_BACKGROUND_COLOR = 0x9D9DC3U.FromRGB();	
		public static readonly Color BTN_BLUE = 0x07C5FFFFU.FromRGBA();	
		public static readonly Color BTN_GREEN = 0x48FF00FFU.FromRGBA();

		/// <summary>
		/// Maps a tag to a fixed colour that does not depend on the local player: None gives
		/// MYCOLOR, Team1 FRIEND, Team2 ENEMY, and any other value white.
		/// </summary>
		public static Color GetColor(BaseObject.MobTag tag)
		{
			switch(tag)
			{
			case BaseObject.MobTag.None: 		return MYCOLOR;
			case BaseObject.MobTag.Team1: 	return FRIEND;
			case BaseObject.MobTag.Team2: 	return ENEMY;
			}
			return Color.white;
		}
		/// <summary>
		/// Colours a tag relative to the viewer when a local player exists, and by fixed team
		/// otherwise.
		/// </summary>
		public static Color GetColorByMobTag(BaseObject.MobTag tag)
		{
			// Reads the local player through GUIManager's static game manager, so the result
			// depends on that shared state at call time.
			if(GUIManager.m_MyGameManager.m_MyPlayer != null)
			{
				// The player's own tag is tested first, so when the player's tag is None, a None
				// tag gives BLUE_COLOR, not DEFAULT; with the player on Team2, Team1 gives
				// RED_COLOR.
				if(tag == GUIManager.m_MyGameManager.m_MyPlayer.mobTag)
					return BLUE_COLOR;
				
				return tag == BaseObject.MobTag.None ? DEFAULT : RED_COLOR;
			}
			// No local player: Team1 is blue, Team2 red, and None or any other tag DEFAULT.
			switch(tag)
			{
			case BaseObject.MobTag.Team1: return BLUE_COLOR;
			case BaseObject.MobTag.Team2: return RED_COLOR;
			default:							return DEFAULT;
			}
		}
		/// <summary>
		/// Groups bubble actions by colour: blue for the friend and guild invites or info, and for
		/// party, team, copy and timed ban actions; orange for removals and leaving a guild; red
		/// for report, mute and ban; white for any action not listed.
		/// </summary>
		public static Color GetColorByAction(PnlActions.BubbleAction atype)
		{
			switch(atype)
			{
			case PnlActions.BubbleAction.Friend:
			case PnlActions.BubbleAction.InviteParty:
			case PnlActions.BubbleAction.InviteToGuild:
			case PnlActions.BubbleAction.JoinGuild:
			case PnlActions.BubbleAction.CheckGuildInfo:
			 return BLUE_COLOR;
			case PnlActions.BubbleAction.RemoveFriend:
			case PnlActions.BubbleAction.KickFromGuild:
			case PnlActions.BubbleAction.DeleteGuild:
			case PnlActions.BubbleAction.LeaveGuild:
			 return ORANGE_COLOR;
			case PnlActions.BubbleAction.ReportPlayer:
			case PnlActions.BubbleAction.MutePlayer:
			case PnlActions.BubbleAction.BanPlayer:
			 return RED_COLOR;
			case PnlActions.BubbleAction.LeaveParty:
			case PnlActions.BubbleAction.KickParty:
			case PnlActions.BubbleAction.SwapTeam:
			case PnlActions.BubbleAction.CopyMessage:
			case PnlActions.BubbleAction.Ban5Min:
			case PnlActions.BubbleAction.BanHour:
			case PnlActions.BubbleAction.BanDay:
			case PnlActions.BubbleAction.BanWeek:
			 return BLUE_COLOR;
			default:
			 return Color.white;
			}
		}
		/// <summary>
		/// Picks which of the four rarity colour sets GetRarenessColor draws from: the scroll level
		/// background, corners, highlight, or spell border.
		/// </summary>
		public enum RarenessFor {
			BgScrollLvl, ScrollCorners, ScrollHighlight, SpellBorder
		};
		/// <summary>
		/// Gets the color for raneness
		/// </summary>
		/// <returns>The color for raneness.</returns>
		/// <param name="rarity">Rarity.</param>
		public static Color GetRarenessColor(ScrollRarity rarity, RarenessFor rarityFor) {
			// The outer switch picks the target set and the inner one the rarity, so Epic with
			// ScrollCorners returns SCROLL_CRN_PURPLE. Common gives DEFAULT in every set, and an
			// unlisted rarity or target breaks out to the DEFAULT at the end.
			switch (rarityFor) {
			case RarenessFor.BgScrollLvl:
				switch (rarity) {
				case ScrollRarity.Common:
					return GUIColors.DEFAULT;
				case ScrollRarity.Rare:
					return GUIColors.HEX_BLUE;
				case ScrollRarity.Epic:
					return GUIColors.HEX_PURPLE;
				case ScrollRarity.Legendary:
					return GUIColors.HEX_YELLOW;
				}
				break;
			case RarenessFor.ScrollCorners:
				switch (rarity) {
				case ScrollRarity.Common:
					return GUIColors.DEFAULT;
				case ScrollRarity.Rare:
					return GUIColors.SCROLL_CRN_BLUE;
				case ScrollRarity.Epic:
					return GUIColors.SCROLL_CRN_PURPLE;
				case ScrollRarity.Legendary:
					return GUIColors.SCROLL_CRN_YELLOW;
				}
				break;
			case RarenessFor.ScrollHighlight:
				switch (rarity) {
				case ScrollRarity.Common:
					return GUIColors.DEFAULT;
				case ScrollRarity.Rare:
					return GUIColors.SCROLL_LH_BLUE;
				case ScrollRarity.Epic:
					return GUIColors.SCROLL_LH_PURPLE;
				case ScrollRarity.Legendary:
					return GUIColors.SCROLL_LH_YELLOW;
				}				
				break;
			case RarenessFor.SpellBorder:
				switch (rarity) {
				case ScrollRarity.Common:
					return GUIColors.DEFAULT;
				case ScrollRarity.Rare:
					return GUIColors.SPELL_BRD_BLUE;
				case ScrollRarity.Epic:
					return GUIColors.SPELL_BRD_PURPLE;
				case ScrollRarity.Legendary:
					return GUIColors.SPELL_BRD_YELLOW;
				}	
				break;
			}
			return GUIColors.DEFAULT;
		}

		public static Color ENABLE = new Color(0.02745098f, 0.77254903f, 1, 1);
		public static Color DISABLE = new Color(0.7607843f, 0.8039216f, 0.827451f, 1);

		public static readonly Color HEAL_COLOR = new Color(0.2627451f, 0.95686275f, 0.21176471f, 1);
		public static readonly Color HEAL_COLOR_SECOND = new Color(0.03529412f, 0.52156866f, 0, 1);
		public static readonly Color DAMAGE_COLOR = new Color(1, 0.3764706f, 0.15686275f, 1);
		public static readonly Color DAMAGE_COLOR_SECOND = new Color(0.64705884f, 0.12941177f, 0.12941177f, 1);
		public static readonly Color BLOCK_COLOR_SECOND = new Color(0.3529412f, 0.3529412f, 0.3529412f, 1f);

		/// <summary>
		/// Colour strings written as '#' plus six or eight hex digits, for places that take a
		/// colour as text rather than as a Color value.
		/// </summary>
		public static string ORANGE_HEX = "#ffc800";
		public static string DEF_HEX = "#FFFFFF";
		public static string RED_HEX = "#FF0000";
		public static string BLUE_HEX = "#07C5FFFF";
		public static string EXP_HDR_HEX = "#92FB1EFF";
		public static string EXP_AMOUNT_HEX = "#FCE70EFF";


        /// <summary>
        /// Returns a hex string, not a Color, chosen from the CHRINF_PRM_ fields declared further
        /// down. Armor, resistance, both penetrations, hitpoints and speed share one colour;
        /// cooldown and duration share another; any type not listed gets CHRINF_PRM_UP.
        /// </summary>
        public static string GetColorForParam(CharacteristicInfo.ParamType ptype)
        {
            switch(ptype)
            {
            case CharacteristicInfo.ParamType.Armor:
            case CharacteristicInfo.ParamType.Resistance:
            case CharacteristicInfo.ParamType.ArmorPentr:
            case CharacteristicInfo.ParamType.SpellPentr:
            case CharacteristicInfo.ParamType.Hitpoints:
            case CharacteristicInfo.ParamType.Speed:
                return CHRINF_PRM_HERO;
            case CharacteristicInfo.ParamType.DamMag:
            case CharacteristicInfo.ParamType.DamStun:
                return CHRINF_PRM_DAM_PH;
            case CharacteristicInfo.ParamType.DamPhys:
                return CHRINF_PRM_DAM_MG;
            case CharacteristicInfo.ParamType.Cooldown:
            case CharacteristicInfo.ParamType.Duration:
                return CHRINF_PRM_OTH;
                
            default:
                return CHRINF_PRM_UP;
            }
        }

		public static Color LG_MYSELF = new Color(0.49019608f, 0.8156863f, 0.29411766f);
		public static Color LG_OTHER = new Color( 0.6901961f, 0.8117647f, 0.8666667f);
		public static Color GUILD_MSTR = new Color( 0.5921569f, 0.5803922f, 0.8666667f);
		public static Color PIB_ENEMY = new Color( 0.99215686f, 0.42352942f, 0.42352942f);
		public static Color LG_BRZ = new Color( 0.99607843f, 0.74509805f, 0.5176471f);
		public static Color LG_GLD = new Color( 0.9607843f, 0.74509805f, 0.011764706f);
		public static Color LG_SLV = new Color( 0.7176471f, 0.7921569f, 0.8901961f);
		public static Color LG_PL = new Color( 0.95686275f, 0.95686275f, 0.63529414f);
		public static Color LG_CHM = new Color( 0.85882354f, 0.8784314f, 0.14117648f);

		public static Color PA_DEFAULT = new Color(0.6431373f, 0.2711111f, 0.8862745f);
		public static Color PA_INTERACTABLE = new Color(0.3f, 0.3f, 0.3f);

		public static Color NON_INTERACTABLE_HDR = new Color( 0.64705884f , 0.6784314f, 0.69803923f);

		public static Color NENOUGH_RES = new Color( 1, 0, 0, 1);
		public static Color CASH_RES = new Color( 0.30588236f, 1, 0, 1);

		public static Color DARK_BLUE = new Color(0.14901961f, 0.39607844f, 0.57254905f);
		public static Color LIGHT_BLUE = new Color(0.13725491f, 0.59607846f, 0.8627451f);
		public static Color DAILYGOAL_MET = new Color(0.50222224f, 0.8666667f, 0.972549f);

		public static Color RANK_EQUALS = new Color( 0.15686275f, 0.8039216f, 0.019607844f, 0.39215687f);
		public static Color VICTORY = new Color( 1, 1, 0.5568628f);
		public static Color DEFEAT = new Color( 0.6862745f, 0.7372549f, 0.76862746f);
		public static Color DRAW = new Color( 0.8627451f, 0.98039216f, 1);

		public static Color friendColor = new Color(0.1f, 0.8f, 1f);
		public static Color enemyColor = new Color(1f, 0.35f, 0.1f);
		public static Color flagGreenColor = new Color(0.5f, 1f, 0.2f);

		/// <summary>
		/// Rarity colours for the BgScrollLvl target of GetRarenessColor; the SCROLL_CRN_,
		/// SCROLL_LH_ and SPELL_BRD_ groups below serve the other three targets in the same Rare,
		/// Epic, Legendary order.
		/// </summary>
		public static Color HEX_BLUE = new Color(0, 0.627451f, 1, 1);
		public static Color HEX_PURPLE = new Color(0.6156863f, 0.14117648f, 0.8666667f, 1);
		public static Color HEX_YELLOW = new Color(1, 0.91764706f, 0, 1);

		public static Color SCROLL_CRN_BLUE = new Color(0, 0.41960785f, 0.74509805f, 1);
		public static Color SCROLL_CRN_PURPLE = new Color(0.44313726f, 0.2f, 0.5411765f, 1);
		public static Color SCROLL_CRN_YELLOW = new Color(0.9254902f, 0.7176471f, 0.12156863f, 1);

		public static Color SCROLL_LH_BLUE = new Color(0.12941177f, 0.41568628f, 1.0088888f, 1);
		public static Color SCROLL_LH_PURPLE = new Color(0.69803923f, 0, 0.87058824f, 1);
		public static Color SCROLL_LH_YELLOW = new Color(1, 0.7294118f, 0, 1);

		public static Color SPELL_BRD_BLUE = new Color(0, 0.627451f, 1.1333333f, 1);
		public static Color SPELL_BRD_PURPLE = new Color(0.7254902f, 0.20784314f, 1, 1);
		public static Color SPELL_BRD_YELLOW = new Color(1, 0.91764706f, 0, 1);

		public static readonly Color NEW_SPELL = new Color(0.8352941f, 0.42352942f, 0, 1);
		public static readonly Color SPELL_UPGRADE_AVAILABLE = new Color(0, 1, 0.015686275f, 1);
		public static readonly Color SPELL_BAR_DEFAULT = new Color(0, 0.64705884f, 0.8352941f, 1);
		public static readonly Color SPELL_BAR_UPGRADE = new Color(0.2784314f, 0.7647059f, 0.2784314f, 1);

		public static readonly Color CHEST_TEXT_APPIRE_TEXT_UNNICOINTS = new Color(0.94509804f, 0.9529412f, 0.09411765f, 1);
		public static readonly Color CHEST_TEXT_APPIRE_TEXT_UNNICOINTS_SECOND = new Color(0.70980394f, 0.31764707f, 0, 1);
		public static readonly Color CHEST_TEXT_APPIRE_TEXT_CRISTALS = new Color(0.2627451f, 0.95686275f, 0.21176471f, 1);
		public static readonly Color CHEST_TEXT_APPIRE_TEXT_CRISTALS_SECOND = new Color(0.03529412f, 0.52156866f, 0, 1);
		public static readonly Color CHEST_TEXT_APPIRE_TEXT_AQVIUM = new Color(0.89411765f, 0.21176471f, 0.95686275f, 1);
		public static readonly Color CHEST_TEXT_APPIRE_TEXT_AQVIUM_SECOND = new Color(0.5529412f, 0, 0.7137255f, 1);

		public static Color FRIEND_COL = new Color(0.654902f, 0.7882353f, 0.8392157f);
		public static Color REQUEST_COL = new Color(0.5764706f, 0.5882353f, 0.7882353f);

		public static readonly Color STATISTIC_GREEN = 0x05C700U.FromRGB();
		public static readonly Color STATISTIC_BLUE = 0x0054C6U.FromRGB();

		/// <summary>
		/// Read by GetColorForParam above. Static field initializers all run when the class is
		/// first used, before any of its methods, so declaring these after the method still gives
		/// it set values.
		/// </summary>
		public static string CHRINF_PRM_UP = "#2EFD01FF";
		public static string CHRINF_PRM_HERO = "#83F1F8FF";
		public static string CHRINF_PRM_DAM_MG = "#F41020FF";
		public static string CHRINF_PRM_DAM_PH = "#01CAE4FF";
		public static string CHRINF_PRM_OTH = "#FCFE00FF";

        /// <summary>
        /// Splits latency into three bands: 0 to 100 gives green, 101 to 200 yellow, and anything
        /// higher or negative red. With ignoreAverage true the yellow band is skipped, so 150 gives
        /// red instead of yellow, while 50 is still green.
        /// </summary>
        public static Color GetLatencyColor(int latency, bool ignoreAverage = false)
		{
			// The green band is tested before ignoreAverage, so the flag only affects values
			// outside 0 to 100.
			if(latency >= 0 && latency <= 100)
				return GREEN_COLOR;
			if(ignoreAverage)
				return RED_COLOR;
			if(latency > 100 && latency <= 200)
				return YELLOW_COLOR;

			return RED_COLOR;
		}

		/// <summary>
		/// These readonly colours are used by the methods above, such as GREEN_COLOR and
		/// YELLOW_COLOR for latency and BLUE_COLOR and ORANGE_COLOR for actions. Their initializers
		/// read no other field, so their place in the file does not change their values.
		/// </summary>
		public static readonly Color REMOVE_COLOR = new Color(1, 0.34f, 0.34f, 0.11f);
		public static readonly Color TRANSPARENT = new Color(1, 1, 1, 0);
		public static readonly Color GREEN_COLOR = new Color(0.7f, 1, 0.23f, 1);
		public static readonly Color PINK_COLOR = new Color( 0.99215686f, 0.8235294f, 0.8235294f, 1);
		public static readonly Color DRED_COLOR = new Color( 0.4627451f, 0.13725491f, 0.023529412f, 1);
		public static readonly Color ORANGE_COLOR = new Color(1, 0.63f, 0.23f, 1);
		public static readonly Color BLUE_COLOR = new Color(0.015686275f, 0.57254905f, 0.75686276f, 1);
		public static readonly Color YELLOW_COLOR = new Color(0.9647059f, 0.9764706f, 0.078431375f, 1);
	}
}
