/// <summary>
/// Buffs that implement this decide whether an incoming DebuffBlood applies. Any result other than
/// ApplyBuff blocks it.
/// </summary>
public interface IInterfereBlood
{
	BuffInterfereResult BuffInterfere(bool friend, DebuffBlood debuff);
}
