/*
 * Implemented by buffs that react to, or veto, an arriving DebuffElectric.
 */
using UnityEngine;

public interface IInterfereElectric
{
    BuffInterfereResult BuffInterfere(bool friend, DebuffElectric debuff);
}
