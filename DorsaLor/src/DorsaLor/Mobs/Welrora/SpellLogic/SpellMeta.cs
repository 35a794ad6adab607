/*
 * Pairs a spell with named extra values that SpellLogic reads when it dequeues the spell.
 */
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.SpellLogic;

namespace DorsaLor.Mobs.Welrora.SpellLogic
{
    public class SpellMeta
    {
        private ElementBase m_Spell;
        private Dictionary<string, object> m_Meta;

        public SpellMeta(ElementBase spell)
        {
            m_Spell = spell;
            m_Meta = new Dictionary<string, object>();
        }

        /// <summary>
        /// Keeps the caller's dictionary by reference.
        /// </summary>
        public SpellMeta(ElementBase spell, Dictionary<string, object> metas)
        {
            m_Spell = spell;
            m_Meta = metas;
        }

        /// <summary>
        /// Starts from an empty dictionary, so this single Add cannot hit a duplicate key.
        /// </summary>
        public SpellMeta(ElementBase spell, string metaName, object value) : this(spell)
        {
            m_Meta.Add(metaName, value);
        }

        public ElementBase GetSpell()
        {
            return m_Spell;
        }

        /// <summary>
        /// The dictionary indexer throws for a missing key; null comes back only for a key stored
        /// with a null value.
        /// </summary>
        public object GetMeta(string key)
        {
            return m_Meta[key];
        }
    }
}
