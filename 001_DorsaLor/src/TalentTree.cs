using UnityEngine;

public enum TalentTreeType
{
    Fire,
    Water,
    Air,
    Earth,
    Human,
    /// <summary>
    /// Count stays last, equal to the number of trees (5).
    /// </summary>
    Count
}

public enum TalentType
{
    NewSpell,
    UpgradeSpell,
    IncreaseCharacteristics,
    PassiveBuff,
}

public enum UserStatus
{
    Awaiting,
    Connected,
    Disconnected,
    Runaway,
    Removed,
}
