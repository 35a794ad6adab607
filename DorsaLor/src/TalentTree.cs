using UnityEngine;

public enum TalentTreeType
{
    Fire,
    Water,
    Air,
    Earth,
    Human,
    /// <summary>
    /// Count equals the number of trees (5); None, for no tree, comes after it.
    /// </summary>
    Count,
    None
}

public enum TalentType
{
    NewSpell,
    UpgradeSpell,
    IncreaseCharacteristics,
    PassiveBuff,
    // Spell talents under the names the talent grid and the learnt-spells panel use.
    Active = NewSpell,
    ActiveSpell = NewSpell,
}

public enum UserStatus
{
    Awaiting,
    Connected,
    Disconnected,
    Runaway,
    Removed,
}
