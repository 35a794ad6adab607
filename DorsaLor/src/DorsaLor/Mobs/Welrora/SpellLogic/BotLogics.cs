/*
 * Four spell-selection policies for bots, each built on SpellLogic, with one casting decision per
 * FixedUpdate call. Each policy first defers to the base FixedUpdate. It then targets either the
 * explicit target or the nearest enemy, which the vision sensor picks with players favoured. A
 * target that is not a GamePlayer gets only one basic spell; otherwise the policy walks a fixed
 * priority list and casts the first ready spell whose conditions hold. Each UsingChannelingSpell
 * override adds class-specific channeled spells to the base check.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorsaLor.Mobs.Welrora.SpellLogic
{
    /// <summary>
    /// Frost policy: shield and buff spells on itself come first, then area and projectile spells
    /// on the target, with the snowball as a last resort.
    /// </summary>
    public class FrostLogic : SpellLogic
    {
        public FrostLogic(Sensor.IBot bot, Sensor.Move.IMoveSensor moveSensor, Sensor.IVisionSensor visionSensor, Sensor.Intellect intellect, List<ElementBase> spells) : base(bot, moveSensor, visionSensor, intellect, spells) {}

        /// <summary>
        /// Returns true once a spell is cast, or whenever the target is not a GamePlayer. Returns
        /// false only when no spell in the priority list is ready.
        /// </summary>
        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
            {
                return true;
            }

            // An explicit target wins over the sensor's choice; a null from both goes to the
            // non-player branch below, because null is not a GamePlayer.
            BaseObject targetPlayer = GetTarget() ?? GetVisionSensor().GetNearestEnemyPrioritizePlayers();

            // Looked up before the player check so that both the non-player branch and the final
            // fallback can use the same reference.
            ElementBase snowball = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.FrostSnowBall);

            // For non-players, only the snowball is tried, and it is cast on the bot itself. The
            // method returns true either way, so the rest of the list is never reached for such
            // targets.
            if (!(targetPlayer is GamePlayer))
            {
                if (snowball != null && snowball.IsSpellReady())
                {
                    CastSpell(snowball, GetBot() as BaseObject);
                    return true;
                }
                return true;
            }

            // Straight-line distance from the bot to the target; only the frost nova radius check
            // uses it.
            Vector3 targetPosition = targetPlayer.GetLocalPosition();
            float distance = Vector3.Distance(GetBot().GetMyLocalPosition(), targetPosition);

            // Self-cast spells (shield, crystalization) are checked before any offensive spell, so
            // they are cast whenever they come off cooldown.
            ElementBase frostShield = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.FrostShield);
            if (frostShield != null && frostShield.IsSpellReady())
            {
                CastSpell(frostShield, GetBot() as BaseObject);
                return true;
            }

            ElementBase crystalization = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Crystalization);
            if (crystalization != null && crystalization.IsSpellReady())
            {
                CastSpell(crystalization, GetBot() as BaseObject);
                return true;
            }

            ElementBase iceStorm = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.IceStorm);
            if (iceStorm != null && iceStorm.IsSpellReady())
            {
                CastSpell(iceStorm, targetPlayer);
                return true;
            }

            ElementBase volleyOfIce = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.VolleyOfIce);
            if (volleyOfIce != null && volleyOfIce.IsSpellReady())
            {
                CastSpell(volleyOfIce, targetPlayer);
                return true;
            }

            ElementBase iceBomb = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.IceBomb);
            if (iceBomb != null && iceBomb.IsSpellReady())
            {
                CastSpell(iceBomb, targetPlayer);
                return true;
            }

            // The nova is cast centred on the bot, so it fires only when the target is inside its
            // radius; for example, radius 6 and distance 5 casts, while distance 7 falls through
            // to Blizzard.
            SpellFrostNova frostNova = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.FrostNova) as SpellFrostNova;
            if (frostNova != null && frostNova.IsSpellReady() && frostNova.GetRadius() >= distance)
            {
                CastSpell(frostNova, GetBot() as BaseObject);
                return true;
            }

            ElementBase blizzard = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Blizzard);
            if (blizzard != null && blizzard.IsSpellReady())
            {
                CastSpell(blizzard, targetPlayer);
                return true;
            }

            ElementBase iceWall = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.IceWall);
            if (iceWall != null && iceWall.IsSpellReady())
            {
                CastSpell(iceWall, targetPlayer);
                return true;
            }

            ElementBase frostIceRoad = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.FrostIceRoad);
            if (frostIceRoad != null && frostIceRoad.IsSpellReady())
            {
                CastSpell(frostIceRoad, targetPlayer);
                return true;
            }

            ElementBase frostBall = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.FrostBall);
            if (frostBall != null && frostBall.IsSpellReady())
            {
                CastSpell(frostBall, targetPlayer);
                return true;
            }

            // Same snowball self-cast as the non-player branch, reached only when every
            // higher-priority spell is unavailable.
            if (snowball != null && snowball.IsSpellReady())
            {
                CastSpell(snowball, GetBot() as BaseObject);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Also reports channeling while the volley of ice is still casting.
        /// </summary>
        protected override bool UsingChannelingSpell(BaseObject nearestEnemy)
        {
            if (base.UsingChannelingSpell(nearestEnemy))
            {
                return true;
            }

            SpellVolleyOfIce volleyOfIce = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.VolleyOfIce) as SpellVolleyOfIce;
            if (volleyOfIce != null && volleyOfIce.IsCasting())
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Earth policy: the earth-balls spell works as both the basic attack and the stone source that
    /// the shield and loosen spells depend on.
    /// </summary>
    public class MageLogic : SpellLogic
    {
        /// <summary>
        /// Maximum distance between the target and a loosen stone group's centre for that group to
        /// count as near the target.
        /// </summary>
        private static readonly float LOOSEN_CHECK_RADIUS = 14F;
        /// <summary>
        /// Health fraction at or below which the bot casts LastWord on itself, for example 30 of
        /// 100.
        /// </summary>
        private static readonly float LAST_WORD_MY_HP_CHECK = 0.3F;

        public MageLogic(Sensor.IBot bot, Sensor.Move.IMoveSensor moveSensor, Sensor.IVisionSensor visionSensor, Sensor.Intellect intellect, List<ElementBase> spells) : base(bot, moveSensor, visionSensor, intellect, spells) {}

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
            {
                return true;
            }

            // Unlike the other policies, the target's position is read before the GamePlayer check
            // below.
            BaseObject targetPlayer = GetTarget() ?? GetVisionSensor().GetNearestEnemyPrioritizePlayers();

            Vector3 targetPosition = targetPlayer.GetLocalPosition();
            float distance = Vector3.Distance(GetBot().GetMyLocalPosition(), targetPosition);

            // Cast only when CanCast also passes and its reach exceeds the distance; for example,
            // reach 12 and distance 10 casts.
            SpellEarthBalls earchBall = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.EarthBalls) as SpellEarthBalls;

            if (!(targetPlayer is GamePlayer))
            {
                if (earchBall != null && earchBall.IsSpellReady() && earchBall.CanCast() && earchBall.GetDistance() > distance)
                {
                    CastSpell(earchBall, targetPlayer);
                    return true;
                }
                return true;
            }

            // The earth shield is gated on the earth-balls spell holding at least one stone, so it
            // needs both spells present.
            SpellEarthShield earthShield = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.EarthShield) as SpellEarthShield;
            if (earthShield != null && earchBall != null && earthShield.IsSpellReady() && earchBall.GetStonesCount() >= 1)
            {
                CastSpell(earthShield, GetBot() as BaseObject);
                return true;
            }

            // Compares the bot's current health to its maximum against LAST_WORD_MY_HP_CHECK.
            ElementBase lastWord = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.LastWord);
            if (lastWord != null && lastWord.IsSpellReady() && m_Bot.GetHealth() / m_Bot.GetMaxHealth() <= LAST_WORD_MY_HP_CHECK)
            {
                CastSpell(lastWord, GetBot() as BaseObject);
                return true;
            }

            SpellEarthStones earthStones = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.EarthStones) as SpellEarthStones;
            if (earthStones != null && earthStones.IsSpellReady())
            {
                CastSpell(earthStones, targetPlayer);
                return true;
            }

            ElementBase earthFall = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.EarthFall);
            if (earthFall != null && earthFall.IsSpellReady())
            {
                CastSpell(earthFall, targetPlayer);
                return true;
            }

            // Push and stone run both require their reach to be strictly greater than the distance
            // to the target.
            SpellEarthPush earthPush = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.EarthPush) as SpellEarthPush;
            if (earthPush != null && earthPush.IsSpellReady() && earthPush.GetDistance() > distance)
            {
                CastSpell(earthPush, targetPlayer);
                return true;
            }

            ElementBase undergroundWalk = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.UndergroundWalk);
            if (undergroundWalk != null && undergroundWalk.IsSpellReady())
            {
                CastSpell(undergroundWalk, GetBot() as BaseObject);
                return true;
            }

            SpellStoneRun stoneRun = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.StoneRun) as SpellStoneRun;
            if (stoneRun != null && stoneRun.IsSpellReady() && stoneRun.GetDistance() > distance)
            {
                CastSpell(stoneRun, targetPlayer);
                return true;
            }

            // Loosen also needs the earth-balls spell, since the cast below passes it as a second
            // spell.
            SpellEarthLoosen earthLoosen = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.EarthLoosen) as SpellEarthLoosen;
            if (earthLoosen != null && earchBall != null && earthLoosen.IsSpellReady())
            {
                // The loop stops at the first group whose centre lies within LOOSEN_CHECK_RADIUS
                // of the target. With no groups, the flag stays false.
                List<SpellEarthLoosen.StonesGroup> stonesGroup = earthLoosen.GetStonesGroups() ;
                bool hasGroupCenterInRadiusOfTarget = false;
                for (int i = 0, count = stonesGroup.Count; i < count; i++)
                {
                    if (Vector3.Distance(targetPosition, stonesGroup[i].m_Center) <= LOOSEN_CHECK_RADIUS)
                    {
                        hasGroupCenterInRadiusOfTarget = true;
                        break;
                    }
                }

                // A group near the target allows the loosen to be cast together with the earth
                // balls. Otherwise a new loosen is started at the target.
                if (hasGroupCenterInRadiusOfTarget)
                {
                    CastSpell(earthLoosen, earchBall, targetPlayer);
                }
                else
                {
                    earthLoosen.CreateNewLoosen(targetPlayer);
                }
                // Either branch consumes this tick, so the earth-balls fallback below is skipped
                // while loosen is ready.
                return true;
            }

            // Same conditions as the non-player branch, used here as the last option for player
            // targets.
            if (earchBall != null && earchBall.IsSpellReady() && earchBall.CanCast() && earchBall.GetDistance() > distance)
            {
                CastSpell(earchBall, targetPlayer);
                return true;
            }

            return false;
        }

        protected override bool UsingChannelingSpell(BaseObject nearestEnemy)
        {
            if (base.UsingChannelingSpell(nearestEnemy))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Water policy: self-protection and self-cleanse come first, then water attacks on the target,
    /// with range checks on the spray and the bomb.
    /// </summary>
    public class MonkLogic : SpellLogic
    {
        /// <summary>
        /// The target's health fraction must be at or below this value before the water bomb is
        /// used.
        /// </summary>
        private static readonly float WATER_BALL_HP_CHECK = 0.6F;
        /// <summary>
        /// With WATER_BOMB_TO, this sets the distance window for the bomb as fractions of its
        /// radius; radius 20 gives the range 1 to 13, both ends exclusive.
        /// </summary>
        private static readonly float WATER_BOMB_FROM = 0.05F;
        private static readonly float WATER_BOMB_TO = 0.65F;
        /// <summary>
        /// Static cache shared by every MonkLogic, keyed by spell type. It holds named measurements
        /// taken once from prefabs.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<string, float>> m_SpellsParams = new Dictionary<int, Dictionary<string, float>>();

        /// <summary>
        /// Measures the water spray's reach once per process: the first instance whose spell list
        /// has the spray fills the cache, and later instances skip the work. An instance without
        /// the spray adds no entry, so a later one can still fill it.
        /// </summary>
        public MonkLogic(Sensor.IBot bot, Sensor.Move.IMoveSensor moveSensor, Sensor.IVisionSensor visionSensor, Sensor.Intellect intellect, List<ElementBase> spells) : base(bot, moveSensor, visionSensor, intellect, spells) 
        {
            if (!m_SpellsParams.ContainsKey((int)SpellType.WaterSpray))
            {
                Dictionary<string, float> param = new Dictionary<string, float>();
                SpellWaterSpray waterSpray = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.WaterSpray) as SpellWaterSpray;
                if (waterSpray != null)
                {
                    // A prefab is created with the spell owner's skin only to read its collider
                    // size, and is destroyed right after.
                    GameObject waterSpray_ = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.WaterSpray, waterSpray.m_Parent.GetSkinForSpells(), true);
                    // The collider's z size becomes the stored "distance". Every later instance
                    // reuses this first measurement, whatever its own skin.
                    param.Add("distance", waterSpray_.GetComponent<BoxCollider>().size.z);
                    m_SpellsParams[(int)SpellType.WaterSpray] = param;
                    GameObject.Destroy(waterSpray_);
                }
            }
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
            {
                return true;
            }

            // A dead bot ends the tick as handled without casting anything.
            if(m_Bot.IsMeDead())
            {
                return true;
            }

            BaseObject targetPlayer = GetTarget() ?? GetVisionSensor().GetNearestEnemyPrioritizePlayers();

            ElementBase waterball = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.WaterBall);

            if (!(targetPlayer is GamePlayer))
            {
                if (waterball != null && waterball.IsSpellReady())
                {
                    CastSpell(waterball, targetPlayer);
                    return true;
                }
                return true;
            }

            // The cast to float keeps the division fractional; for example, 30 of 50 hit points
            // gives 0.6.
            float playersHpInPercent = targetPlayer.HitPoints / (float)targetPlayer.MaxHitPoints;
            float distance = Vector3.Distance(GetBot().GetMyLocalPosition(), targetPlayer.GetLocalPosition());

            ElementBase waterShield = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.MonkWaterShield);
            if (waterShield != null && waterShield.IsSpellReady())
            {
                CastSpell(waterShield, GetBot() as BaseObject);
                return true;
            }

            ElementBase karmaShield = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.KarmaShield);
            if (karmaShield != null && karmaShield.IsSpellReady())
            {
                CastSpell(karmaShield, GetBot() as BaseObject);
                return true;
            }

            ElementBase cleanse = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.MonkCleanse);
            if (cleanse != null && cleanse.IsSpellReady())
            {
                CastSpell(cleanse, GetBot() as BaseObject);
                return true;
            }

            ElementBase cloud = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Cloud);
            if (cloud != null && cloud.IsSpellReady())
            {
                CastSpell(cloud, targetPlayer);
                return true;
            }

            ElementBase waterSphere = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.MonkWaterSphere);
            if (waterSphere != null && waterSphere.IsSpellReady())
            {
                CastSpell(waterSphere, targetPlayer);
                return true;
            }

            ElementBase waterWave = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.MonkWaterWave);
            if (waterWave != null && waterWave.IsSpellReady())
            {
                CastSpell(waterWave, targetPlayer);
                return true;
            }

            ElementBase waterForm = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.MonkWaveForm);
            if (waterForm != null && waterForm.IsSpellReady())
            {
                CastSpell(waterForm, targetPlayer);
                return true;
            }

            // The cache entry is read only when the spray exists. The constructor of any instance
            // holding the spray has already stored it.
            SpellWaterSpray waterSpray = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.WaterSpray) as SpellWaterSpray;
            if (waterSpray != null && waterSpray.IsSpellReady())
            {
                Dictionary<string, float> param = m_SpellsParams[(int)SpellType.WaterSpray];
                // Casts only within 90% of the measured reach; a reach of 10 allows distances
                // below 9. If the spray is ready but too far, the list continues to the bomb.
                if (distance < param["distance"] * 0.9f)
                {
                    CastSpell(waterSpray, targetPlayer);
                    return true;
                }
            }

            SpellWaterBomb waterBomb = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.WaterBomb) as SpellWaterBomb;
            // Worked case: radius 20, target at 40% health, distance 8. This passes, since 0.4 ≤
            // 0.6 and 1 < 8 < 13, while distance 14 would not.
            if (waterBomb != null && waterBomb.IsSpellReady() && playersHpInPercent <= WATER_BALL_HP_CHECK && waterBomb.m_Radius * WATER_BOMB_FROM < distance && waterBomb.m_Radius * WATER_BOMB_TO > distance)
            {
                CastSpell(waterBomb, targetPlayer);
                return true;
            }

            if (waterball != null && waterball.IsSpellReady())
            {
                CastSpell(waterball, targetPlayer);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Also reports channeling while the water bomb is casting, or while the bot carries the
        /// stun-spray debuff.
        /// </summary>
        protected override bool UsingChannelingSpell(BaseObject nearestEnemy)
        {
            if (base.UsingChannelingSpell(nearestEnemy))
            {
                return true;
            }

            SpellWaterBomb waterBomb = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.WaterBomb) as SpellWaterBomb;
            if (waterBomb != null && waterBomb.IsCasting())
            {
                return true;
            }

            // Scans the bot's buffs for the first stun-spray debuff.
            List<BuffBase> buffs = GetBot().GetMyBuffs();
            BuffBase stunSprayEnt = null;
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].m_BuffType == BuffType.DebuffStunSpray)
                {
                    stunSprayEnt = buffs[i];
                    break;
                }
            }

            // While that debuff is present, the spray is steered toward the nearest enemy through
            // the intellect. True is returned even when the bot has no spray spell.
            if (stunSprayEnt != null)
            {
                ElementBase waterSpray = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.WaterSpray);
                if (waterSpray != null)
                {
                    ((SpellSpray)waterSpray).MoveSpell(nearestEnemy, GetIntellect());
                }

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Melee policy: a gap-closing spell at mid range, then close attacks measured against the
    /// target's edge, then stealth and ranged fallbacks.
    /// </summary>
    public class NinjaLogic : SpellLogic
    {
        /// <summary>
        /// Judgment is used only when the distance lies strictly between this value and
        /// JUDGMENT_TO_DISTANCE, for example 6.
        /// </summary>
        private static readonly float JUDGMENT_FROM_DISTANCE = 4F;
        private static readonly float JUDGMENT_TO_DISTANCE = 9F;
        /// <summary>
        /// Upper limit, exclusive, for the second attack; for example, 8.5 casts and 9 does not.
        /// </summary>
        private static readonly float SECOND_ATTACK_TO_DISTANCE = 9F;

        public NinjaLogic(Sensor.IBot bot, Sensor.Move.IMoveSensor moveSensor, Sensor.IVisionSensor visionSensor, Sensor.Intellect intellect, List<ElementBase> spells) : base(bot, moveSensor, visionSensor, intellect, spells) {}

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
            {
                return true;
            }

            BaseObject targetPlayer = GetTarget() ?? GetVisionSensor().GetNearestEnemyPrioritizePlayers();

            // Centre-to-centre distance; the attack and blade dance checks subtract the target's
            // radius to measure to its edge.
            float distance = Vector3.Distance(GetBot().GetMyLocalPosition(), targetPlayer.GetLocalPosition());
            float radius = targetPlayer.GetObjectRadius();

            SpellNinjaAutoAttack autoAttack = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.NinjaAutoAttack) as SpellNinjaAutoAttack;
            if (!(targetPlayer is GamePlayer))
            {
                // Auto attack is used only within its own reach, and the branch returns true even
                // when it does not fire.
                if (autoAttack != null && autoAttack.IsSpellReady() && autoAttack.GetAutoAttackDistance() >= distance)
                {
                    CastSpell(autoAttack, targetPlayer);
                    return true;
                }
                return true;
            }

            ElementBase judgment = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Judgment);
            if (judgment != null && judgment.IsSpellReady() && distance < JUDGMENT_TO_DISTANCE && distance > JUDGMENT_FROM_DISTANCE)
            {
                CastSpell(judgment, targetPlayer);
                return true;
            }

            SpellNinjaAttack ninjaAttack = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.NinjaAttack) as SpellNinjaAttack;
            // Worked case: attack radius 3, distance 4, target radius 1.5. The distance to the
            // edge is 2.5, below 3, so the attack is cast.
            if (ninjaAttack != null && ninjaAttack.IsSpellReady() && ninjaAttack.m_Radius > (distance - radius))
            {
                CastSpell(ninjaAttack, targetPlayer);
                return true;
            }

            SpellBladeDance bladeDance = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.BladeDance) as SpellBladeDance;
            if (bladeDance != null && bladeDance.IsSpellReady() && bladeDance.m_Radius > (distance - radius))
            {
                CastSpell(bladeDance, targetPlayer);
                return true;
            }

            // Stealth and the smoke grenade are cast on the bot itself.
            ElementBase stealth = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Stealth);
            if (stealth != null && stealth.IsSpellReady())
            {
                CastSpell(stealth, GetBot() as BaseObject);
                return true;
            }

            ElementBase ninjaSmokeGrenade = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.NinjaSmokeGrenade);
            if (ninjaSmokeGrenade != null && ninjaSmokeGrenade.IsSpellReady())
            {
                CastSpell(ninjaSmokeGrenade, GetBot() as BaseObject);
                return true;
            }

            ElementBase stealth2 = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Stealth2);
            if (stealth2 != null && stealth2.IsSpellReady())
            {
            }

            ElementBase shadowAttack = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.ShadowAttack);
            if (shadowAttack != null && shadowAttack.IsSpellReady())
            {
                CastSpell(shadowAttack, targetPlayer);
                return true;
            }

            ElementBase somersault = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Somersault);
            if (somersault != null && somersault.IsSpellReady())
            {
                CastSpell(somersault, targetPlayer);
                return true;
            }

            ElementBase shuriken = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Shuriken);
            if (shuriken != null && shuriken.IsSpellReady())
            {
                CastSpell(shuriken, targetPlayer);
                return true;
            }

            ElementBase ninjaSecondAttack = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.NinjaSecondAttack);
            if (ninjaSecondAttack != null && ninjaSecondAttack.IsSpellReady() && distance < SECOND_ATTACK_TO_DISTANCE)
            {
                CastSpell(ninjaSecondAttack, targetPlayer);
                return true;
            }

            // This final auto-attack check uses the same reach rule as the non-player branch.
            if (autoAttack != null && autoAttack.IsSpellReady() && autoAttack.GetAutoAttackDistance() >= distance)
            {
                CastSpell(autoAttack, targetPlayer);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Also reports channeling while blade dance or judgment is still casting.
        /// </summary>
        protected override bool UsingChannelingSpell(BaseObject nearestEnemy)
        {
            if (base.UsingChannelingSpell(nearestEnemy))
            {
                return true;
            }

            SpellBladeDance bladeDance = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.BladeDance) as SpellBladeDance;
            if (bladeDance != null && bladeDance.IsCasting())
            {
                return true;
            }

            SpellJudgment judgment = Welrora.Sensor.SpellHelper.GetSpell(GetSpells(), SpellType.Judgment) as SpellJudgment;
            if (judgment != null && judgment.IsCasting())
            {
                return true;
            }

            return false;
        }
    }
}
