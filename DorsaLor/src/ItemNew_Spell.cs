/*
 * Item that adds charges to one of the player's active spells instead of going into the inventory.
 * Slot 0 is special: its spell is found by spell type and its asset is "Food". Any other slot
 * finds its spell by slot number. Picking up is refused when that spell is missing or already
 * full. On success the slot's stack count is added as charges.
 */
using FENNOVO;
using UnityEngine;

public class ItemNew_Spell : ItemNew
{
    public byte m_SlotNumber;
    private SpellType m_SpellType;
    public readonly ushort m_StartValue;

    public ItemNew_Spell(SimpleJSONExt.JSONClass prms) : base(prms, ItemNewType.Spell)
    {
        m_SlotNumber = (byte)prms["slot"].AsInt;
        m_SpellType = EnumHelper.ParseEnum<SpellType>((string) prms["spelltype"]);

        // The "p" value is optional; when it is absent the start value stays 0.
        if(prms.ContainsKey("p"))
            m_StartValue = (ushort)prms["p"].AsInt;
    }

    public override string GetAssetName()
    {
        if(m_SlotNumber == 0)
        {
            return "Food";
        }
        // Shifts by one, so slot 3 maps to "Item_Spell2".
        return "Item_Spell" + (m_SlotNumber - 1);
    }

    public override string GetAssetPackageName()
    {
        return PrefabManager.GetSkinFromGroup(PrefabGroup.clientonlygroup);
    }

    public override InstanceErrors CanPickUp(GamePlayer player, ItemNewSlot slot)
    {
        if(m_SlotNumber == 0)
        {
            ActiveSpell spell = player.GetSpellByType(m_SpellType) as ActiveSpell;
            if (spell == null || spell.IsMaximumCharges())
            {
                return InstanceErrors.MaxChargesAlready;
            }
        }else
        {
            ActiveSpell spell = player.GetSpellInSlot(m_SlotNumber);
            if (spell == null || spell.IsMaximumCharges())
            {
                return InstanceErrors.MaxChargesAlready;
            }
        }

        return base.CanPickUp(player, slot);
    }

    public override InstanceErrors TryToPickUp(GamePlayer player, ItemNewSlot slot)
    {
        // The base call only repeats CanPickUp, so charges are added only after the spell checks
        // above pass.
        InstanceErrors res = base.TryToPickUp(player, slot);
        if (res == InstanceErrors.NoError)
        {
            if (m_SlotNumber == 0)
            {
                ActiveSpell spell = player.GetSpellByType(m_SpellType) as ActiveSpell;
                if (spell != null)
                {
                    spell.AddChanges(slot.m_StacksCount);
                }
            }
            else
            {
                ActiveSpell spell = player.GetSpellInSlot(m_SlotNumber);
                if (spell != null)
                {
                    spell.AddChanges(slot.m_StacksCount);
                }    
            }
            PlanetAmbientSounds.PlayItemAddSpells();
        }
        return res;
    }

    public override Sprite GetItemImage()
    {
        // The icon key is the asset name, so slot 0 looks up "Food".
        return GUIPool.m_Instance.GetMapSpellIcon(GetAssetName());
    }
}
