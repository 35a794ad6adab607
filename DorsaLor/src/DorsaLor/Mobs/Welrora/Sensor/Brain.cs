/*
 * Builds and drives the AI for one bot. Once SetBot has supplied the bot, Start runs Init, which
 * attaches a move sensor and a vision sensor as child objects and creates a separate trigger
 * object that follows the bot and feeds spell contacts to the move sensor. Init then picks a
 * spell-logic class by hero type and an arena-logic class by arena mode, and both share the same
 * sensors. Each FixedUpdateObject call advances the arena logic before the spell logic, and
 * ShouldStop combines their answers with the bot's death state. Kill-streak events may also send a
 * delayed emoji.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;
using Random = UnityEngine.Random;

namespace DorsaLor.Mobs.Welrora.Sensor
{
	public class Brain : MonoBehaviour, IBrain
	{
		protected MoveSensor m_MoveSensor;
		protected IVisionSensor m_VisionSensor;
		private Transform m_Transform;
		private IBot m_Bot;

		protected List<ElementBase> m_Spells;
		protected Vector3 m_SpellTarget;
		protected Mobs.Welrora.ArenaLogic.ArenaLogic m_Logic;
		protected Mobs.Welrora.SpellLogic.SpellLogic m_SpellLogic;
		/// <summary>
		/// Trigger object built in Init; it is created without a parent and follows the bot through
		/// LocalTransformFollowerServer, so Clear destroys it explicitly.
		/// </summary>
		private GameObject m_Follower;
		/// <summary>
		/// Set while a StartEmojieSending coroutine is waiting, so at most one emoji is pending at
		/// a time.
		/// </summary>
		private bool m_W8tingEmojie;

		/// <summary>
		/// Read in Init when the logic objects are built; the enum is passed by value, so calling
		/// SetIntellect after Start changes what GetIntellect returns but not the value already
		/// handed to those constructors.
		/// </summary>
		public Intellect m_Intellect = Intellect.Smart;
		
		public void Start()
		{
			// Init reads m_Bot throughout, so SetBot must be called before Unity runs Start; Awake
			// has already cached the transform used as the sensors' parent.
			Init();
		}

		protected virtual void Awake()
		{
			m_Transform = transform;
		}

		public MoveSensor GetMoveSensor()
		{
			return m_MoveSensor;
		}

		public void SetIntellect(Intellect intellect)
		{
			m_Intellect = intellect;
		}

		public ILocalPosition GetPreMoveTarget()
		{
			return null;
		}

		public void Clear()
		{
			if (m_Follower != null)
			{
				Destroy(m_Follower);
			}
		}

		private void Init()
		{
			// The sensors live on child objects of this brain, so they move and are destroyed with
			// it.
			var moveSensor = new GameObject("move_sensor");
			m_MoveSensor = moveSensor.AddComponent<MoveSensor>();
			moveSensor.transform.parent = m_Transform;
			m_MoveSensor.SetBrain(this);

			var visionSensor = new GameObject("vision_sensor");
			visionSensor.transform.parent = m_Transform;
			
			// The follower sits on the bot's layer and carries a 2.5-unit trigger sphere; its two
			// ColliderCallback components forward the same stay events to OnSpellTriggerStay, the
			// first with true and the second with false.
			m_Follower = new GameObject("ai_spell_collider");
			m_Follower.layer = GetBot().GetLayer();
			var colbackSur = m_Follower.AddComponent<ColliderCallback>();
			colbackSur.m_ColliderEventStayCallBack = (trigger) =>
			{
				var spell = trigger.GetSpell();
				m_MoveSensor.OnSpellTriggerStay(trigger, true);
			};
			colbackSur.m_CastingSpellEventStayCallBack = (spell) =>
			{
				m_MoveSensor.OnSpellTriggerStay(spell, true);
			};
			var sphereCollider = m_Follower.AddComponent<SphereCollider>();
			sphereCollider.radius = 2.5f;
			sphereCollider.isTrigger = true;

			var callback = m_Follower.AddComponent<ColliderCallback>();
			callback.m_ColliderEventStayCallBack = (trigger) =>
			{
				m_MoveSensor.OnSpellTriggerStay(trigger, false);
			};
			callback.m_CastingSpellEventStayCallBack = (spell) =>
			{
				m_MoveSensor.OnSpellTriggerStay(spell, false);
			};
			
			var lt = m_Follower.AddComponent<LocalTransformFollowerServer>();
			lt.SetParent(GetBot().GetTransform());
			
			// The vision sensor class depends on the arena: Train also receives the buildings and,
			// when present, the trampolines; BattleRoyale gets the building manager; every other
			// mode uses the plain VisionSensor.
			switch (m_Bot.GetArenaType())
			{
				case ArenaMode.Train:
					m_VisionSensor = visionSensor.AddComponent<TrainVisionSensor>();
					m_VisionSensor.SetBrain(this);
					((TrainVisionSensor)m_VisionSensor).AddBuildings(m_Bot.GetAllBuildings());
					if(m_Bot.GetTrampolines() != null)
						((TrainVisionSensor)m_VisionSensor).AddTrampolines(m_Bot.GetTrampolines());
					break;
				case ArenaMode.BattleRoyale:
					m_VisionSensor = visionSensor.AddComponent<BRVisionSensor>();
					m_VisionSensor.SetBrain(this);
					((BRVisionSensor)m_VisionSensor).SetBuildingManager(m_Bot.GetGameManager().m_BuildingManager);
					break;
				default:
				{
					m_VisionSensor = visionSensor.AddComponent<VisionSensor>();
					m_VisionSensor.SetBrain(this);
				} break;
			}
			
			//vision init flags
			m_VisionSensor.AddFlags(m_Bot.GetGameManager().m_ArenaManager.GetGraphManager().GetObjects(GraphManager.ArenaObject.ArenaObjectType.ArenaFlag).Select(obj => obj.GetObject() as ArenaFlag).ToList());

			// Spell logic is chosen by hero type, falling back to DefaultSpellLogic, and must
			// exist before the arena logic because that logic receives it.
			m_Spells = m_Bot.GetSpells();
			switch (m_Bot.GetHeroType())
			{
				case HeroType.Destruction:
					m_SpellLogic = new DestructionLogic(m_Bot, m_MoveSensor, m_VisionSensor, m_Intellect, m_Spells);
					break;
				case HeroType.Monk:
					m_SpellLogic = new MonkLogic(m_Bot, m_MoveSensor, m_VisionSensor, m_Intellect, m_Spells);
					break;
				case HeroType.Ninja:
					m_SpellLogic = new NinjaLogic(m_Bot, m_MoveSensor, m_VisionSensor, m_Intellect, m_Spells);
					break;
				case HeroType.Mage:
					m_SpellLogic = new MageLogic(m_Bot, m_MoveSensor, m_VisionSensor, m_Intellect, m_Spells);
					break;
				case HeroType.Frost:
					m_SpellLogic = new FrostLogic(m_Bot, m_MoveSensor, m_VisionSensor, m_Intellect, m_Spells);
					break;
				case HeroType.Archer:
					m_SpellLogic = new ArcherLogic(m_Bot, m_MoveSensor, m_VisionSensor, m_Intellect, m_Spells);
					break;
				default:
					m_SpellLogic = new DefaultSpellLogic(m_Bot, m_MoveSensor, m_VisionSensor, m_Intellect, m_Spells);
					break;
			}

			// Dungeon leaves m_Logic null, so FixedUpdateObject does nothing and ShouldStop
			// returns true; a mode not listed here throws.
			switch (m_Bot.GetArenaType())
			{
				case ArenaMode.None:
					m_Logic = new ArenaLogic.BaseMobLogic(m_Intellect, m_Bot, m_MoveSensor, m_VisionSensor, m_SpellLogic);
					break;
				case ArenaMode.FreeForAll:
					m_Logic = new ArenaLogic.FreeForAllLogic(m_Intellect, m_Bot, m_MoveSensor, m_VisionSensor, m_SpellLogic);
					break;
				case ArenaMode.TeamDeathMatch:
					m_Logic = new ArenaLogic.FreeForAllLogic(m_Intellect, m_Bot, m_MoveSensor, m_VisionSensor, m_SpellLogic);
					break;
				case ArenaMode.CaptureTheFlag:
					m_Logic = new ArenaLogic.CaptureLogic(m_Intellect, m_Bot, m_MoveSensor, m_VisionSensor, m_SpellLogic, m_Bot.GetGameManager().m_ArenaManager.GetGraphManager().GetObjects(GraphManager.ArenaObject.ArenaObjectType.ArenaFlag).Select(obj => obj.GetObject() as ArenaFlag).ToList());
					break;
				case ArenaMode.TerritoryControl:
					m_Logic = new ArenaLogic.TerritoryControlLogic(m_Intellect, m_Bot, m_MoveSensor, m_VisionSensor, m_SpellLogic, m_Bot.GetGameManager().m_ArenaManager.GetGraphManager().GetObjects(GraphManager.ArenaObject.ArenaObjectType.TerrytoryFlag).Select(obj => obj.GetObject() as TerritoryFlag).ToList());
					break;
				case ArenaMode.Dungeon:
					break;
				case ArenaMode.MOBA:
					m_Logic = new ArenaLogic.MobaLogic(m_Intellect, m_Bot, m_MoveSensor, m_VisionSensor, m_SpellLogic, m_Bot.GetGameManager().m_ArenaManager.GetGraphManager().GetObjects(GraphManager.ArenaObject.ArenaObjectType.TerrytoryFlag).Select(obj => obj.GetObject() as TerritoryFlag).ToList(), m_Bot.GetAllBuildings(), m_Bot.IsTutorial());
					break;
				case ArenaMode.Train:
					// First() throws if the graph holds no TrainStation object.
					m_Logic = new ArenaLogic.TrainLogic(m_Intellect, m_Bot, m_MoveSensor, m_VisionSensor, m_SpellLogic,
						m_Bot.GetGameManager().m_ArenaManager.GetGraphManager()
							.GetObjects(GraphManager.ArenaObject.ArenaObjectType.TerrytoryFlag)
							.Select(obj => obj.GetObject() as TerritoryFlag).ToList(),
						m_Bot.GetGameManager().m_ArenaManager.GetGraphManager()
							.GetObjects(GraphManager.ArenaObject.ArenaObjectType.TrainStation).First().GetObject()
							as Train_StationStart);
					break;
				case ArenaMode.BattleRoyale:
					m_Logic = new ArenaLogic.BRLogic(m_Intellect, m_Bot, m_MoveSensor, m_VisionSensor, m_SpellLogic);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public void SetBot(IBot bot)
		{
			m_Bot = bot;
		}
		public IBot GetBot()
		{
			return m_Bot;
		}

		/// <summary>
		/// Drops the request when there is no bot or another emoji is still pending, rather than
		/// queueing it.
		/// </summary>
		private void SendEmojie(byte index)
		{
			if (m_Bot == null)
			{
				return;
			}
			
			if (m_W8tingEmojie)
			{
				return;
			}
			
			StartCoroutine(StartEmojieSending(index));
		}
		
		
		/// <summary>
		/// Waits a random 0 to 2 seconds before sending; the null-conditional covers the bot being
		/// cleared during the wait.
		/// </summary>
		private IEnumerator StartEmojieSending(byte index)
		{
			m_W8tingEmojie = true;
			yield return new WaitForSeconds(Random.Range(0, 2f));
			m_Bot?.SendEmoji(index);
			m_W8tingEmojie = false;
		}

		/// <summary>
		/// Random.Range(0, 8) on ints yields 0 to 7, so each branch fires one time in eight. When
		/// this bot is the killer, a streak of 2 sends emoji 2 and a streak of 3 sends emoji 1; for
		/// anyone else's streak the same values send 4 and 3. Any other streak value sends nothing.
		/// </summary>
		public void OnPlayerStreakPlayer(GamePlayer killer, GamePlayer victim, int streak)
		{
			var roll = Random.Range(0, 8);
			if (killer.mobTag == GetBot().GetMobTag())
			{
				if (roll == 3)
				{
					switch (streak)
					{
						case 2:
							SendEmojie(2);
							break;
						case 3:
							SendEmojie(1);
							break;
					}
				}
			}
			else if (roll == 1)
			{
				switch (streak)
				{
					case 2:
						SendEmojie(4);
						break;
					case 3:
						SendEmojie(3);
						break;
				}
			}
		}

		public void FixedUpdateObject(float deltaTime)
		{
			// Nothing runs until the arena logic exists and the graph manager is initialised;
			// after that the arena logic always ticks before the spell logic.
			if (m_Logic == null || !GetBot().GetGameManager().m_ArenaManager.GetGraphManager().WasInit())
			{
				return;
			}
			m_Logic.FixedUpdateObject(deltaTime);
			m_SpellLogic.FixedUpdate(deltaTime);
		}

		/// <summary>
		/// The checks run in order: missing spell logic, missing arena logic, the arena logic's own
		/// stop, then bot death. Only when none of them holds does the spell logic decide.
		/// </summary>
		public bool ShouldStop()
		{
			if (m_SpellLogic == null)
			{
				return true;
			}

			if (m_Logic == null)
			{
				return true;
			}
			if (m_Logic.ShouldStop())
			{
				return true;
			}

			if (m_Bot.IsMeDead())
			{
				return true;
			}
			
			return m_SpellLogic.ShouldStop();
		}

		/// <summary>
		/// AddPlayer can arrive before Init has created the vision sensor, so this polls on
		/// PrefabManager's shared wait until the sensor exists.
		/// </summary>
		private IEnumerator WaitForAddPlayer(PlayersInfo player)
		{
			while (m_VisionSensor == null)
			{
				yield return PrefabManager.Coroutine_WaitForSeconds01;
			}
			m_VisionSensor.AddPlayer(player);
		}
		
		public void AddPlayer(PlayersInfo player)
		{
			StartCoroutine(WaitForAddPlayer(player));
		}

		/// <summary>
		/// Unlike AddPlayer this does not wait, so Init must already have run.
		/// </summary>
		public void RemovePlayer(PlayersInfo player)
		{
			m_VisionSensor.RemovePlayer(player);
		}

		/// <summary>
		/// Like RemovePlayer, this reads the vision sensor directly and needs Init to have run.
		/// </summary>
		public float GetVisionRadius()
		{
			return m_VisionSensor.GetVisionRadius();
		}

		public Vector3 GetSpellTarget()
		{
			return m_SpellTarget;
		}
		
		public Vector3 GetPostMoveTarget()
		{
			return m_MoveSensor.GetCurrentMoveTarget();
		}

		public Vector3 GetResultMoveVector()
		{
			return m_MoveSensor.GetResultMoveVector();
		}

		public Intellect GetIntellect()
		{
			return m_Intellect;
		}
	}
}
