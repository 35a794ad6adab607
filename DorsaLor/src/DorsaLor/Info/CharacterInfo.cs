/*
 * Holds a character's data as one merged JSON object, together with parsed public and private
 * views and the id. Parse builds the first instance, and Update merges later payloads into it
 * through the same routine.
 */
using System;
using UnityEngine;

namespace DorsaLor.Info
{
public class CharacterInfo
	{
        /// <summary>
        /// Id
        /// </summary>
        private string m_CharacterId;

        /// <summary>
        /// private info which contains data about self char that no-one should see
        /// </summary>
        private PrivateInfo m_PrivateInfo;

        /// <summary>
        /// Char info about other people
        /// </summary>
        private PublicInfo m_PublicInfo;

        /// <summary>
        /// Accumulates top-level keys from every payload. A later value replaces the earlier one
        /// under the same key, and keys missing from later data are kept.
        /// </summary>
        private SimpleJSONExt.JSONClass m_Info;

        /// <summary>
        /// Private, so instances come only from Parse.
        /// </summary>
        private CharacterInfo(SimpleJSONExt.JSONClass data)
        {
            Up(data);
        }

        /// <summary>
        /// The merge is shallow: a partial "public" or "private" object replaces the whole stored
        /// entry and is parsed again in full.
        /// </summary>
        private void Up(SimpleJSONExt.JSONClass data)
        {
            if (m_Info == null)
            {
                m_Info = new SimpleJSONExt.JSONClass();
            }

            var rDictionary = data.GetDictionary();
            foreach (var p in rDictionary)
            {
                m_Info[p.Key] = p.Value;
            }

            if (data.ContainsKey("public"))
            {
                m_PublicInfo = PublicInfo.Parse(data["public"].AsObject);
            }

            if (data.ContainsKey("private"))
            {
                m_PrivateInfo = PrivateInfo.Parse(data["private"].AsObject);
            }

            // The id is read from data whenever data contains it.
            if (data.ContainsKey("id"))
            {
                m_CharacterId = data["id"];
            }
        }


        public void Update(SimpleJSONExt.JSONClass data)
        {
            Up(data);
        }

        public SimpleJSONExt.JSONClass GetFullInfo()
        {
            return m_Info;
        }


        public static CharacterInfo Parse(SimpleJSONExt.JSONClass data)
        {
            return new CharacterInfo(data);
        }
        #region Get/Set

        public string GetCharacterId()
        {
            return m_CharacterId;
        }

        /// <summary>
        /// False until a payload containing "public" has been merged.
        /// </summary>
        public bool HasPublicInfo()
        {
            return m_PublicInfo != null;
        }

        public PrivateInfo GetPrivateInfo()
        {
            return m_PrivateInfo;
        }

        public PublicInfo GetPublicInfo()
        {
            return m_PublicInfo;
        }
        #endregion
    }
}
