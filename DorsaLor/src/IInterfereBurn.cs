/// <summary>
/// Buffs that implement this decide whether an incoming DebuffBurn applies. Any result other than
/// ApplyBuff blocks it.
/// </summary>
public interface IInterfereBurn
{
	BuffInterfereResult BuffInterfere(bool friend, DebuffBurn debuff);
}
