/*
 * Wraps one planet's JSON record and reads its skin list, buildings and current skin from it. The
 * current skin name is cached in a field and written back into the same JSON when set, so callers
 * who change the underlying record should call ResetCurPlanetSkin to drop the stale cache.
 */
using System.Linq;
using SimpleJSONExt;

namespace DorsaLor.Info
{
    public class PlanetInfo
    {
        private JSONClass m_Info;
        private string m_CurrentSkin;

        public PlanetInfo(JSONClass info)
        {
            m_Info = info;
        }

        public JSONClass Skins
        {
            get
            {
                return m_Info["PlanetSkins"]["skins"].AsObject;
            }
        }

        public bool HasSkin(string name)
        {
            var skins = Skins;
            // An empty name always counts as present, even when the record has no skins object.
            return name.Equals(string.Empty) || (skins != null && skins.ContainsKey(name));
        }

        public JSONClass GetJson()
        {
            return m_Info;
        }

        public JSONClass GetBuildingsJson()
        {
            return m_Info["buildings"].AsObject;
        }

        public void ResetCurPlanetSkin()
        {
            m_CurrentSkin = null;
        }

        /// <summary>
        /// The getter re-reads the stored "current" value whenever the cache is null or empty. If
        /// that is still null, it picks the first skin key and stores it through the setter.
        /// </summary>
        public string CurrentSkin
        {
            get
            {
                if (string.IsNullOrEmpty(m_CurrentSkin))
                {
                    m_CurrentSkin = (string)m_Info["PlanetSkins"]["current"];
                }

                if (m_CurrentSkin == null)
                {
                    JSONClass skins = Skins;
                    
                    if (skins.GetDictionary().Count > 0)
                    {
                        // Going through the setter also writes the chosen default back into the
                        // JSON, so later reads find it there.
                        CurrentSkin = skins.GetDictionary().First().Key;
                    }
                }
                
                return m_CurrentSkin;
            }
            set
            {
                // The JSON is updated before the cache, so both always hold the same value after a
                // set.
                m_Info["PlanetSkins"]["current"] = value;
                m_CurrentSkin = value;
            }
        }
    }
}
