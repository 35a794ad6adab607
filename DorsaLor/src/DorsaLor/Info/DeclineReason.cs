/*
 * Reasons an invite can be declined; None is first, so default(DeclineReason) is None.
 */
using UnityEngine;

using DorsaLor.League;

namespace DorsaLor.Info
{
    public enum DeclineReason
    {
        None,
        OnArena,
        AlreadyInParty,
        CrossInvite,
        IncompleteTutorial,
        NotOnline,
        FullParty,
        MaxSpectators,
        NotPartyCreator,
        NotInParty
    }
}
