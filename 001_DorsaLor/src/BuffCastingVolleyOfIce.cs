/// <summary>
/// Silences the frost caster while the volley of ice is thrown; it cannot be dispelled and ends the
/// volley when removed.
/// </summary>
public class BuffCastingVolleyOfIce : BuffCastingSilence
{
	public BuffCastingVolleyOfIce(float duration)
		: base(duration)
	{
		m_IcoType = PrefabUnsorted.IcoFrostVolleyOfIce;
	}
}
