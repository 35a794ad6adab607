/*
 * Absorb shield that also shows a karma-shield prefab on the target. It keeps that prefab's
 * optional water-ball and sound components so DetachAnimation can wind them down and return the
 * object.
 */
using UnityEngine;

public class BuffDecDamageKarmaShield : BuffAbsorbDamage
{
	private GameObject m_GameObj;
    private BillboardWaterBall m_Ball;
    private KarmaShieldClientSound m_Sound;

	/// <summary>
	/// The second argument becomes the absorb pool of BuffAbsorbDamage.
	/// </summary>
	public BuffDecDamageKarmaShield(float duration, int damageDecrease)
		: base(duration, damageDecrease)
	{

	}

    override protected void AttachAnimation()
    {
        base.AttachAnimation();

		m_GameObj = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.KarmaShield, m_Target.m_Transform, m_Parent.GetSkinForSpells());
		m_GameObj.transform.parent = m_Target.m_Transform;

        // The water ball is optional. Its presence decides later whether the ball tears the object
        // down or the object goes straight back to the prefab buffer.
        m_Ball = m_GameObj.GetComponentInChildren<BillboardWaterBall>();
        if (m_Ball != null)
        {
            m_Ball.PrepareForReuse();
        }

        m_Sound = m_GameObj.GetComponent<KarmaShieldClientSound>();

        m_Target.NewObjectWasAttached(m_GameObj);
    }

    override protected void DetachAnimation()
    {
        base.DetachAnimation();

        if (m_GameObj != null)
        {
            m_Target.RemoveAttachedObject(m_GameObj);

            // When a ball exists, only PrepareToDestroy is called. Otherwise the object is handed
            // back to PrefabsBuffer directly.
            if (m_Ball != null)
            {
                m_Ball.PrepareToDestroy();
            }
            else
            {
				PrefabsBuffer.LetPrefabGo(m_GameObj);
			}

            if (m_Sound != null)
                m_Sound.PrepareToDestroy(SpellTrigger.DestroyType.Instant);

            // Clearing the field makes a second detach a no-op.
            m_GameObj = null;
        }
	}
}
