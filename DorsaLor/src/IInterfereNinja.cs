/// <summary>
/// Buffs that implement this decide whether an incoming DebuffNinjaEffect applies. Any result other
/// than ApplyBuff blocks it.
/// </summary>
public interface IInterfereNinja
{
	BuffInterfereResult BuffInterfere(bool friend, DebuffNinjaEffect debuff);
}
