/*
 * Describes one planet skin for the shop: its display name, an enabled flag, a main color, a
 * camera color, a price and an optional event name. A skin is built either from a JSON entry or,
 * through the private constructor, as the single built-in default that the static property creates
 * on first use and then reuses.
 */
using UnityEngine;

namespace DorsaLor.Shop
{
    public class PlanetSkinInfo
    {
        private readonly string m_Name;
        private readonly bool m_Enable;
        private readonly Color m_Color;
        private readonly Color m_CameraColor;
        private readonly Price m_Price;
        private readonly string m_EventName = string.Empty;

        /// <summary>
        /// Used only for the built-in default skin: it is enabled, has two fixed hex colors and
        /// costs zero crystals.
        /// </summary>
        private PlanetSkinInfo(string name)
        {
            m_Name = name;
            m_Enable = true;
            m_CameraColor = ColorExtension.FromHex("516D32FF");
            m_Color = ColorExtension.FromHex("12426AFF");
            m_Price = new Price(PriceType.Crystals, 0);
        }

        /// <summary>
        /// Reads the name from "text" and everything else from the "params" object; "enable" must
        /// equal exactly 1 to count as enabled, and the price is parsed from the same params
        /// object.
        /// </summary>
        public PlanetSkinInfo(SimpleJSONExt.JSONClass data)
        {
            m_Name = data["text"];
            var prm = data["params"].AsObject;
            m_Enable = prm["enable"].AsInt == 1;
            m_CameraColor = ColorExtension.FromHex(prm["camera"]);
            m_Color = ColorExtension.FromHex(prm["color"]);
            // "event_name" is optional; when it is absent the field keeps its empty-string
            // initializer, so HasEvent returns false.
            if (prm.ContainsKey("event_name"))
                m_EventName = prm["event_name"];
            m_Price = Price.PriceFromJson(prm);
        }

        private static PlanetSkinInfo s_DefaultPlanetSkin;

        public static PlanetSkinInfo DefaultPlanetSkin
        {
            // Built once and then cached, so every caller shares the same default instance.
            get { return s_DefaultPlanetSkin ?? (s_DefaultPlanetSkin = new PlanetSkinInfo("greenobstacles")); }
        }

        public bool Enable
        {
            get { return m_Enable; }
        }

        public bool HasEvent()
        {
            return !string.IsNullOrEmpty(m_EventName);
        }

        public string Name
        {
            get { return m_Name; }
        }

        public Color CameraColor
        {
            get { return m_CameraColor; }
        }

        public Color Color
        {
            get { return m_Color; }
        }

        public Price Price
        {
            get { return m_Price; }
        }

        public string EventName
        {
            get { return m_EventName; }
        }

        public override string ToString()
        {
            // The price type and value are joined with no separator, so crystals at 0 print as
            // "Crystals0".
            return string.Format("PlanetSkinInfo(Name={0} m_Enable={1} m_Color={2} m_CameraColor={3} m_EventName={4} m_Price={5})", m_Name, m_Enable, m_Color, m_CameraColor, m_EventName, m_Price.m_Type.ToString() + m_Price.m_Value);
        }
    }
}
