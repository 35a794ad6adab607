/*
 * Packs a badge picture id, a colour id and a border id into one int and unpacks it again, turning
 * the colour id into a Unity Color through the shop's badge-colour JSON list. The low 20 bits hold
 * the badge id, bits 20–23 the colour id and bits 24–27 the border id. Both constructors and
 * SetFromInt decode or take these parts and then look up the colour, while ToInt and
 * AddBorderToBadge work on the packed form. A packed value of 0 stands for the shop's base badge
 * with colour and border 0.
 */
using UnityEngine;

public struct BadgeData
{
    private int m_BadgeId;
	private int m_BorderId;
    private int m_ColorId;
    private Color m_Color;

	    // Смдвиги маски для получения цвета номера значка и рамочки
    private const int ColorOffset  = 20;
    private const int BorderOffset = 24;


    // маски для кодирования значка в число (int)
    private const int Mask_BadgeID = 1048575;
    private const int Mask_ColorID = 15728640;
	private const int Mask_BorderID = 251658240;


    public BadgeData(int badge)
    {
        // Zero is not decoded: it means the base badge from the shop parameters, with colour and
        // border 0.
        if(badge == 0)
        {
            m_BadgeId = ShopParameters.GetBadges().BaseBadge.GetBadgeId();
            m_ColorId = 0;
            m_BorderId = 0;
        }
        else
        {
            // Example: 36700165 gives badge 5, colour 3145728 >> 20 = 3 and border 33554432 >> 24
            // = 2.
            m_BadgeId = badge & Mask_BadgeID;
            m_ColorId = (badge & Mask_ColorID) >> ColorOffset;
            m_BorderId = (badge & Mask_BorderID) >> BorderOffset;
        }

        // A struct constructor must assign every field before it may call an instance method such
        // as GetColor, so m_Color is set to black first and then replaced.
        m_Color = Color.black;
        m_Color = GetColor(ColorId);
    }

    public BadgeData(int badgeid, int borderid, int colorId)
    {
        m_BadgeId = badgeid;
        m_ColorId = colorId;
        m_BorderId = borderid;

        // Black is assigned first for the same definite-assignment reason as in the int
        // constructor.
        m_Color = Color.black;
        m_Color = GetColor(ColorId);
    }

    /// <summary>
    /// Repeats the int constructor's decoding, including the zero-means-base-badge rule, on an
    /// existing value.
    /// </summary>
    public void SetFromInt(int badge)
    {
        if(badge == 0)
        {
            m_BadgeId = ShopParameters.GetBadges().BaseBadge.GetBadgeId();
            m_ColorId = 0;
            m_BorderId = 0;
        }
        else
        {
            m_BadgeId = badge & Mask_BadgeID;
            m_ColorId = (badge & Mask_ColorID) >> ColorOffset;
			m_BorderId = (badge & Mask_BorderID) >> BorderOffset;
        }

        m_Color = Color.black;
        m_Color = GetColor(ColorId);
    }

    public static int BadgeToInt(int badge)
    {
        // OR with 0 leaves the value unchanged, so this returns its argument as is.
        return (badge | 0);
    }

		public static int AddBorderToBadge (int badge, int borderid)
		{
			// Clears the old border bits by subtracting them, then writes the new border at bit
			// 24; e.g. 36700165 with border 7 becomes 36700165 − 33554432 + 117440512 = 120586245.
			// Only a borderid of 0–15 stays inside the border field.
			int badgeborderid = badge & Mask_BorderID;
			int newbadge = badge - badgeborderid;

			newbadge |= (borderid << BorderOffset);

			return newbadge;
		}

    public int GetBadgeId()
    {
        return BadgeId;
    }
    public Color Color  { get { return m_Color; } }
    public int ColorId { get { return m_ColorId; } }
    public int BadgeId { get { return m_BadgeId; } }
    public int BorderId { get { return m_BorderId; } }

    public int ToInt()
    {
        // Inverse of the int constructor: badge 5, colour 3 and border 2 give 36700165. The parts
        // are not masked here, so a colour or border id above 15 overlaps the next field.
        int res = BadgeId;

        res |= ColorId << ColorOffset;
        res |= BorderId << BorderOffset;

        return res;
    }

    private Color GetColor(int colorId)
    {
        // Linear scan over the colour entries, comparing each entry's "id" with colorId and
        // parsing its "color" hex string; the first match wins.
        SimpleJSONExt.JSONClass jsonColorsArr = ShopParameters.GetBadgesColors();
        for (int i = 0; i < jsonColorsArr.Count; i++)
        {
            if(jsonColorsArr[i]["id"].AsInt == colorId)
            {
                return DorsaLor.ColorExtension.FromHex(jsonColorsArr[i]["color"]);
            }
        }

        // When no entry matches, an error is logged and the colour falls back to black.
        Debug.LogError("!! Cant find color by color id in BadgeData");
        return Color.black;
    }

    public override string ToString()
    {
        // The border id is not part of this text.
        return string.Format("BadgeData(BadgeID={0} Colorid=\"{1}\")", BadgeId, ColorId);
    }
}
