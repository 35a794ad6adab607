/// <summary>
/// Keeps a spell's current auto-attack focus and the visuals that show it. The m_Focus setter is
/// where every focus change goes through. For the local player, it spawns a range ring and aim
/// marker on first focus, moves the marker when the focus changes, and releases both on clear.
/// Focus comes from taps, from being hit when counter-attacks are allowed, or from serialized
/// state. UpdateFocusHelper then either drops it or resends the attack request. ClearFocusHelper
/// removes the damage listener the constructor added.
/// </summary>
public class TargetFocusHelper
{
	protected const float FocusRadius = 3f;

	private BaseObject m_Parent;

	private UnityEngine.GameObject m_Ring;

	private UnityEngine.GameObject m_Aim;

	private BaseObject _Focus;

	private ISpellFocus m_SpellFocus;

	private ActiveSpell m_Spell;

	protected BaseObject m_Focus
	{
		get
		{
			return _Focus;
		}
		set
		{
			if (_Focus == value)
			{
				return;
			}
			// Visuals are made only on the client that owns this player. Other instances just
			// store the value.
			if (m_Parent.m_MyGameManager.m_MyPlayer == m_Parent)
			{
				if (_Focus == null)
				{
					// Ring and aim are created and released together, so checking the ring covers
					// both.
					if (m_Ring == null)
					{
						m_Ring = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.AutoAttackRing);
						UnityEngine.Transform transform = m_Ring.transform;
						transform.SetParent(m_Parent.m_Transform);
						// The ring is scaled by the auto-attack distance to show the attack range.
						transform.localScale = UnityEngine.Vector3.one * m_SpellFocus.GetAutoAttackDistance();
						transform.localRotation = UnityEngine.Quaternion.identity;
						PhysicsManager physicsManager = m_Parent.m_MyGameManager.m_PhysicsManager;
						if (physicsManager.IsSpherePhysics())
						{
							// On a spherical planet the ring is lowered by R - sqrt(R² - d²). With
							// R 100 and d 10 this is about 0.5, which puts the ring's edge on the
							// curved surface.
							transform.localPosition = new UnityEngine.Vector3(0f, 0f - (physicsManager.m_PlanetRadius - UnityEngine.Mathf.Sqrt(physicsManager.m_PlanetRadius * physicsManager.m_PlanetRadius - m_SpellFocus.GetAutoAttackDistanceSqr())), 0f);
						}
						else
						{
							transform.localPosition = UnityEngine.Vector3.zero;
						}
						m_Aim = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.AutoAttackAim, value.m_Transform);
						m_Aim.transform.parent = value.m_Transform;
					}
				}
				else if (value == null)
				{
					if (m_Ring != null)
					{
						PrefabsBuffer.LetPrefabGo(m_Ring);
						m_Ring = null;
						PrefabsBuffer.LetPrefabGo(m_Aim);
						m_Aim = null;
					}
				}
				else if (m_Aim != null)
				{
					UnityEngine.Transform transform2 = m_Aim.transform;
					transform2.parent = value.m_Transform;
					transform2.localPosition = UnityEngine.Vector3.zero;
					transform2.localRotation = UnityEngine.Quaternion.identity;
				}
			}
			_Focus = value;
		}
	}

	public TargetFocusHelper(ActiveSpell spell, ISpellFocus spellFocus)
	{
		m_Spell = spell;
		m_SpellFocus = spellFocus;
		m_Parent = m_Spell.m_Parent;
		if (m_SpellFocus.CanAutoAttackBack() && m_Parent.m_MyGameManager.IsResponsibleForDecisions())
		{
			// The listener is added only where decisions are made. ClearFocusHelper checks the
			// same condition, so adding and removing stay paired.
			m_Parent.AddDamageHandlerListener(ParentWasDamaged);
		}
	}

	private void ParentWasDamaged(BaseObject target, ElementBase spell, int value, byte flag)
	{
		// Ignores buff damage, keeps an existing focus, and skips attackers that are dead or
		// cannot be damaged.
		if (!(spell is BuffBase) && !IsTargetFocused() && !spell.m_Parent.IsDead() && spell.m_Parent.CanBeDamaged())
		{
			GamePlayer gamePlayer = m_Parent as GamePlayer;
			// A player retaliates only while its input controller is enabled. Other parents, and
			// players with no controller, always retaliate.
			if (!(gamePlayer != null) || !(gamePlayer.m_InputController != null) || ((UnityEngine.Behaviour)(object)gamePlayer.m_InputController).enabled)
			{
				SetFocus(spell.m_Parent);
			}
		}
	}

	public void ClearFocusHelper()
	{
		if (m_SpellFocus.CanAutoAttackBack() && m_Parent.m_MyGameManager.IsResponsibleForDecisions())
		{
			m_Parent.RemoveDamageHandlerListener(ParentWasDamaged);
		}
	}

	public bool IsTargetFocused()
	{
		return m_Focus != null;
	}

	public void SetFocus(BaseObject focus)
	{
		// Instance id 0 counts as no object, so such a target clears the focus.
		m_Focus = ((focus == null || focus.m_InstanceId == 0) ? null : focus);
	}

	public void UpdateFocusHelper()
	{
		if (!(m_Focus != null))
		{
			return;
		}
		// Distance to the focus's edge: centre distance minus its object radius.
		float num = (m_Parent.GetLocalPosition() - m_Focus.GetLocalPosition()).magnitude - m_Focus.GetObjectRadius();
		// Focus is dropped if the target died, or is an invisible enemy, or is more than 15 units
		// beyond attack range. The spell request is then sent with no target.
		if (m_Focus.IsDead() || (!m_Focus.IsVisible() && m_Parent.m_MyGameManager.IsMyEnemy(m_Parent, m_Focus)) || num > m_SpellFocus.GetAutoAttackDistance() + 15f)
		{
			m_Focus = null;
			m_Parent.SendSpellRequest(m_Spell, null);
		}
		else if (m_Parent.m_MyGameManager.IsResponsibleForDecisions())
		{
			m_SpellFocus.SendSpellRequestTarget(m_Focus);
		}
	}

	public void SetFocusWithGesture(GameGestures.GestureTouch gesture)
	{
		UnityEngine.Vector3 projectionOfThePoint = m_Parent.m_MyGameManager.m_PhysicsManager.GetProjectionOfThePoint(gesture.GetCastPoint());
		// Picks the nearest valid object within FocusRadius (3 units) of the projected tap point.
		BaseObject closestObjectInRadius = SpellCastArea.GetClosestObjectInRadius(m_Parent, projectionOfThePoint, FocusRadius, m_Spell.GetTargetFlag());
		// Tapping the current focus or the caster changes nothing. A tap with nothing near it sets
		// the focus to null and sends a targetless request.
		if (m_Focus != closestObjectInRadius && closestObjectInRadius != m_Spell.m_Parent)
		{
			m_Focus = closestObjectInRadius;
			m_Parent.SendSpellRequest(m_Spell, m_Focus);
		}
		// With no focus, a ready spell that allows targetless attacks is cast from the caster
		// toward the tap point.
		if (m_Focus == null && m_Spell.IsSpellReady() && m_SpellFocus.CanCast() && m_SpellFocus.CanAttackWithoutTarget())
		{
			m_Parent.SendSpellRequest(m_Spell, m_Parent.GetLocalPosition(), projectionOfThePoint);
		}
	}

	public void SerializeSpell(SimpleJSONExt.JSONClass json)
	{
		if (m_Focus != null)
		{
			// The focus is saved as its instance id. DeserializeSpell reads 0 as no focus.
			json["target_name"].AsInt = m_Focus.m_InstanceId;
		}
	}

	public void DeserializeSpell(SimpleJSONExt.JSONNode node)
	{
		int asInt = node["target_name"].AsInt;
		// The cast to ushort keeps only the low 16 bits of the stored id.
		m_Focus = ((asInt != 0) ? m_Parent.m_MyGameManager.GetObjectById((ushort)asInt) : null);
	}
}
