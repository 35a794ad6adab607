using UnityEngine;

/// <summary>
/// A buff lying on the arena map. A player who takes it gets m_Buff (the subclass picks it in
/// PrepareToWork) and the pickup is disabled until the server or a record brings it back (Upd).
/// </summary>
public class MapBuff : ArenaObject
{
    protected BuffBase m_Buff;

    bool m_Enabled = true;

    public bool Enabled
    {
        get { return m_Enabled; }
    }

    public BuffType GetBuffType()
    {
        return m_Buff.m_BuffType;
    }

    /// <summary>
    /// Only the deciding side gives the buff; every side disables the pickup.
    /// </summary>
    public virtual void Act2(GamePlayer player)
    {
        if (m_Buff != null && player != null && m_MyGameManager.IsResponsibleForDecisions())
        {
            player.AddBuffWithSync(m_Buff);
        }
        m_Enabled = false;
    }

    public void Upd()
    {
        m_Enabled = true;
    }

    public override void ResetObject()
    {
        base.ResetObject();
        Upd();
    }
}
