/// <summary>
/// Buffs that implement this decide whether an incoming DebuffNinjaEffect applies.
/// </summary>
public interface IInterfereNinjaEffect
{
	BuffInterfereResult BuffInterfere(bool friend, DebuffNinjaEffect debuff);
}
