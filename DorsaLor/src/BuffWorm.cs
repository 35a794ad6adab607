/*
 * Turns the target into an earth worm that travels hidden and repeatedly leaps out. Each
 * UpdateBuff places the head on an arc above the parent and records that point in a ring buffer.
 * Every following segment is then set to an older entry, so the body trails along the head's path.
 * A timer then switches between Waiting, Jump and UnderGround. JumpOut restarts the arc, and for
 * the first m_JumpsCount jumps on the decision-making side it spawns a damage trigger. JumpIn
 * shows the underground heap. AddBuff creates the ten segments and RemoveBuff returns them to the
 * prefab buffer.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffWorm : BuffIncSpeedWithImmune
{
	const float MinHeight = 0.0f;
	const int StonesCount = 10;
	const int StonesDelay = 2;
	float m_ChargeYSpeed;
	const float c_g = 30.0f;
	/// <summary>
	/// Starting at 100 places the head far down its arc, below the parent, until the first JumpOut
	/// resets the time; this holds as long as a jump lasts under 100 s.
	/// </summary>
	float m_CurrentTime = 100.0f;
	int m_CurrentState;
	SpellEarthWorm m_Spell;
	State m_State = State.Waiting;
	float m_Time;
	int m_JumpNumber = 0;
	AudioSource m_Source;

	private Transform[] m_Stones = new Transform[StonesCount];
	/// <summary>
	/// The 21 entries cover the largest lag that is read, 9 segments × 2 frames = 18 frames, before
	/// the buffer wraps.
	/// </summary>
	private Vector3[] m_LastStates = new Vector3[2 * StonesCount + 1];
	private GameObject m_EarthHeap;
	private Animator m_Animator;
	private MobAnimation m_MobAnimation;

	private enum State
	{
		Waiting,
		Jump,
		UnderGround,
	}

	public BuffWorm(SpellEarthWorm spell)
		: base(spell.GetDuration(), spell.m_SpeedValue)
	{
		m_Spell = spell;
		// The launch speed is chosen so the arc lands at m_JumpDuration: height t·(v - 30t/2)
		// returns to zero at t = 2v/30. A 1 s jump gives v = 15 and a peak of 3.75 at 0.5 s.
		m_ChargeYSpeed = c_g * m_Spell.m_JumpDuration / 2.0f;
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);

		// Silence is renewed every frame while the buff runs.
		m_Target.SilenceObject();

		UpdateAnimationSpeed();

		m_CurrentTime += deltaTime;

		Vector3 vec = m_Parent.GetLocalPosition() + m_CurrentTime * (m_ChargeYSpeed - c_g * m_CurrentTime / 2) * m_Target.m_Transform.up;

		Vector3 look = vec - m_Stones[0].localPosition;
		m_Stones[0].LookAt(vec, PhysicsManager.GetLookVectorProjection(m_Parent.m_Transform.up, look));
		m_LastStates[m_CurrentState] = m_Stones[0].localPosition = vec;

		int index = m_CurrentState;
		for (int i = 1; i < StonesCount; ++i)
		{
			// Segment i reads the entry written 2·i frames earlier, wrapping below zero: with
			// m_CurrentState 3, segment 2 reads index 3 - 4 + 21 = 20.
			index -= StonesDelay;
			if (index < 0)
			{
				index += m_LastStates.Length;
			}
			look = m_LastStates[index] - m_Stones[i].localPosition;
			m_Stones[i].LookAt(m_LastStates[index], PhysicsManager.GetLookVectorProjection(m_Parent.m_Transform.up, look));
			m_Stones[i].localPosition = m_LastStates[index];
		}

		m_CurrentState++;
		if (m_CurrentState >= m_LastStates.Length)
		{
			m_CurrentState = 0;
		}

		m_Time += deltaTime;
		switch (m_State)
		{
			case State.Waiting:
				// JumpOut and JumpIn both reset m_Time, so each delay counts from the last state
				// switch.
				if (m_Time >= m_Spell.m_JumpFirstDelay)
				{
					JumpOut();
				}
				break;
			case State.Jump:
				if (m_Time >= m_Spell.m_JumpDuration)
				{
					JumpIn();
				}
				break;
			case State.UnderGround:
				if (m_Time >= m_Spell.m_JumpDelay)
				{
					JumpOut();
				}
				break;
		}
	}

	private void UpdateAnimationSpeed()
	{
		// The animator speed and the looping sound's volume follow the mob animation speed; the
		// animator is updated only while the heap is shown.
		if (m_EarthHeap != null && m_EarthHeap.activeInHierarchy)
		{
			m_Animator.SetFloat(MobAnimation.Animation_Speed, m_MobAnimation.GetSpeed());
		}
		if (m_Source != null)
		{
			m_Source.volume = m_MobAnimation.GetSpeed();
		}
	}

	protected override void AttachAnimation()
	{
		GameObject go = GetAppropriatePrefab(PrefabSpellsCommon.EarthUndergroundWalkEffectIn, PrefabSpellsCommon.EarthUndergroundWalkEffectInEnemy);
		Transform tmpTransform = go.transform;
		tmpTransform.localPosition = m_Target.GetLocalPosition();
		tmpTransform.up = m_Target.m_Transform.up;
		m_EarthHeap = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Mage_Underground, m_Parent.GetSkinForSpells(), true);
		Transform tr = m_EarthHeap.transform;
		tr.parent = m_Target.m_Transform;
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
		m_Animator = m_EarthHeap.GetComponentInChildren<Animator>();
		m_MobAnimation = (m_Target as GameMobBase).m_MobAnimation;
		UpdateAnimationSpeed();
		var sources = m_EarthHeap.GetComponents<AudioSource>();
		// Only the first looping AudioSource on the heap is kept, so UpdateAnimationSpeed drives
		// only that source.
		for(int i = 0; i < sources.Length; ++i)
		{
			if(sources[i].loop)
			{
				m_Source = sources[i];
				break;
			}
		}
		m_Target.HideEffects();
	}

	protected override void DetachAnimation()
	{
		GameObject go = GetAppropriatePrefab(PrefabSpellsCommon.EarthUndergroundWalkEffectOut, PrefabSpellsCommon.EarthUndergroundWalkEffectOutEnemy);
		Transform tmpTransform = go.transform;
		LocalTransformFollower follower = go.GetComponent<LocalTransformFollower>();
		follower.SetParent(m_Target.m_Transform);
		tmpTransform.localPosition = m_Target.GetLocalPosition();
		tmpTransform.up = m_Target.m_Transform.up;
		if (m_EarthHeap != null)
		{
			PrefabsBuffer.LetPrefabGo(m_EarthHeap);
			m_EarthHeap = null;
		}
		m_Target.ShowEffects();
		GameMobBase mob = m_Parent as GameMobBase;
		if (mob != null)
		{
			MageAnimation mageAnim = mob.m_MobAnimation as MageAnimation;
			if (mageAnim != null)
			{
				mageAnim.StopUndergroundWalk();
			}
		}
}

	void MakeEarthTrace(bool active)
	{
		// True means going underground, which plays a disappear effect and shows the heap. False
		// means surfacing, which plays an appear effect and hides the heap.
		GameObject go = active ? GetAppropriatePrefab(PrefabSpellsCommon.EarthWormDisappear, PrefabSpellsCommon.EarthWormDisappearEnemy) : GetAppropriatePrefab(PrefabSpellsCommon.EarthWormAppear, PrefabSpellsCommon.EarthWormAppearEnemy);
		Transform tmpTransform = go.transform;
		tmpTransform.parent = m_Parent.m_MyGameManager.m_Spells;
		tmpTransform.localPosition = m_Parent.GetLocalPosition();
		tmpTransform.localRotation = m_Parent.m_Transform.localRotation;
		if (m_EarthHeap != null)
		{
			m_EarthHeap.SetActive(active);
		}
	}

	void JumpIn()
	{
		m_State = State.UnderGround;
		m_Time = 0.0f;
		MakeEarthTrace(true);
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedDestructionStart(type, m_Parent.GetSkinForSpells(), m_Parent);
	}

	void JumpOut()
	{
		m_State = State.Jump;
		m_Time = 0.0f;
		m_JumpNumber++;
		// Jumps beyond m_JumpsCount still animate but create no trigger.
		if (m_JumpNumber <= m_Spell.m_JumpsCount)
		{
			GameManager gameManager = GetGameManager();
			if (gameManager.IsResponsibleForDecisions())
			{
				PrefabBufferAdvanced.PrefabInfoAreaSpellDestructionStart prefabInfo = GetAndPreparePrefabInfoArea(PrefabSpellsCommon.WormTrigger) as PrefabBufferAdvanced.PrefabInfoAreaSpellDestructionStart;
				Transform t = prefabInfo.m_Transform;
				// Parenting the trigger to the caster makes it move with the caster for the jump's
				// m_JumpDuration.
				t.parent = m_Parent.m_Transform;
				t.localPosition = Vector3.zero;

				gameManager.PrepareTriggerArea(prefabInfo, m_Spell, m_Spell.m_JumpDuration, float.MaxValue, false, true);
				PrefabWasInstantiatedForSpell(prefabInfo.m_GameObject, true);

				prefabInfo.m_DestructionWithStart.StartCalculation(m_Spell.m_JumpDuration);
			}
		}
		m_CurrentTime = 0.0f;
		MakeEarthTrace(false);
	}

	public override void AddBuff(List<BuffBase> buffList)
	{
		base.AddBuff(buffList);

		GameManager gManager = GetGameManager();

		if(gManager.IsResponsibleForDecisions())
		{
			// Done only on the side responsible for decisions, so the target is dropped from every
			// targeting list while burrowed.
			gManager.RemoveObjectFromAllTargets(m_Target);
		}

		m_Target.RemoveAllNegativeDeBuffs();
		m_Target.AddImmune();
		m_Target.SilenceObject(this);
		// Every history entry and segment starts at the same parked point, 100 units down along
		// Vector3.up in the spells container. Segments whose lag reaches past the recorded frames
		// therefore stay at that point.
		Vector3 tmpVector = -100 * Vector3.up;
		for (int i = 0; i < m_LastStates.Length; ++i)
		{
			m_LastStates[i] = tmpVector;
		}

		m_Stones[0] = GetAppropriatePrefab(PrefabSpellsCommon.EarthWormHead, PrefabSpellsCommon.EarthWormHeadEnemy).transform;
		m_Stones[0].parent = gManager.m_Spells;
		m_Stones[0].localPosition = tmpVector;

		for (int i = 1; i < StonesCount - 1; ++i)
		{
			m_Stones[i] = GetAppropriatePrefab(PrefabSpellsCommon.EarthWormBody, PrefabSpellsCommon.EarthWormBodyEnemy).transform;
			m_Stones[i].parent = gManager.m_Spells;
			m_Stones[i].localPosition = tmpVector;
			// Body segments taper: scale = (i-1)/7 gives a size of 1 - 0.5·scale, so segment 1 is
			// full size and segment 8 is half size.
			float scale = (i - 1) / ((float)StonesCount - 3);
			m_Stones[i].localScale = Vector3.one * (0.5f * scale + (1 - scale));
		}

		m_Stones[StonesCount - 1] = GetAppropriatePrefab(PrefabSpellsCommon.EarthWormTail, PrefabSpellsCommon.EarthWormTailEnemy).transform;
		m_Stones[StonesCount - 1].parent = gManager.m_Spells;
		m_Stones[StonesCount - 1].localPosition = tmpVector;
	}

	public override void RemoveBuff(List<BuffBase> buffList)
	{
		base.RemoveBuff(buffList);
		m_Target.RemoveImmune();
		// Each of the ten segments is released back to the prefab buffer.
		for (int i = 0; i < StonesCount; ++i)
		{
			PrefabsBuffer.LetPrefabGo(m_Stones[i].gameObject);
		}
	}

	public override bool CanBeDispelledFromEnemy()
	{
		// Enemies cannot dispel this buff.
		return false;
	}
}
