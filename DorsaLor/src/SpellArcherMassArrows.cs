/*
 * Fires a fan of arrows whose count, width limits and repeat-hit damage factor come from the spell
 * config. AI casting picks one of three aim points, while the swipe and two-point gesture handlers
 * draw the fan directly; all of them send a spell request. CreateSpellFromServer passes the
 * request's points to CreateArrows as the origin and the two fan edges. CreateArrows spreads the
 * arrows between the edges, widening fans that are too narrow and trimming fans that are too wide.
 * Hits are counted per target within one volley, so only the first arrow on a target deals full
 * damage.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONExt;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellArcherMassArrows : SpellArcherRangeAttack
{
    private byte m_arrowNum;
    private float m_MaxAngle;
    private float m_MinAngle;

    private float m_DamageKoef;

    /// <summary>
    /// Hits per target in the current volley; cleared in CreateSpellFromServer, then read and
    /// incremented in ApplyEffectOnTargetEnemy.
    /// </summary>
    private Dictionary<BaseObject, int> m_RecentlyDamagedObjects = new Dictionary<BaseObject, int>();

    //##################################

    //##################################
    public SpellArcherMassArrows(JSONClass json, JSONClass baseJson)
        : base(json, baseJson)
    {
        m_arrowNum = (byte)GetValueForKey("charges", json, baseJson).AsInt;
        // "condition" holds the widest fan angle and "basevalue" the narrowest, both in degrees,
        // since CreateArrows compares them with Vector3.Angle.
        m_MaxAngle = GetValueForKey("condition", json, baseJson).AsFloat;
        m_MinAngle = GetValueForKey("basevalue", json, baseJson).AsFloat;

        m_DamageKoef = GetValueForKey("coef_damage", json, baseJson).AsFloat;
    }

    //##################################

    //##################################
    public override void CastSpell(BaseObject target, Intellect intellect)
    {
        int chance = 0;
        // Despite its name, targetVelocity holds the predicted position, and case 2 aims at it.
        Vector3 targetVelocity = GetPredictedPosition(target);
        Vector3 tagretNowPos = target.GetLocalPosition();
        Vector3 myPosition = m_Parent.GetLocalPosition();

        switch (intellect)
        {
            case Intellect.Imbecile:
            case Intellect.Lardhead:
                // Random.Range with ints excludes the upper bound, so these weaker levels get 0 or
                // 1 and never aim at the predicted position; the other levels can also get 2. Any
                // level not listed keeps 0.
                chance = Random.Range(0, 2);
                break;
            case Intellect.Stupid:
            case Intellect.Smart:
            case Intellect.Genius:
                chance = Random.Range(0, 3);
                break;
        }

        Vector3 direction = Vector3.zero;

        switch (chance)
        {
            case 0:
                direction = GetRandomShootPoint(targetVelocity, target) - myPosition;
                break;
            case 1:
                direction = tagretNowPos - myPosition;
                break;
            case 2:
                direction = targetVelocity - myPosition;
                break;
        }

        // The fan spans 30 degrees on each side of the chosen direction, rotated around the world
        // Y axis and starting at the caster's position.
        m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition() + Quaternion.Euler(0, -30, 0) * direction, m_Parent.GetLocalPosition() + Quaternion.Euler(0, 30, 0) * direction);
    }

    //##################################

    //##################################
    public override bool CheckGesture(GameGestures.GestureTouch gesture)
    {
        if (gesture.type == GameGestures.GestureType.Swipe || gesture.type == GameGestures.GestureType.SwipeFromPerson)
        {
            if (!base.CreateSpell(gesture, false))
                return false;

            // A plain swipe aims at its middle point; a swipe that starts on the character aims at
            // its last point.
            Vector3 point = GetPhysicsManager().GetProjectionOfThePoint(gesture.type == GameGestures.GestureType.Swipe ? gesture.GetMiddlePoint() : gesture.GetLastPoint());

            // The edges sit m_MinAngle to either side of the aim direction, so an m_MinAngle of 15
            // gives a 30 degree fan.
            Vector3 firstPoint = m_Parent.GetLocalPosition() + Quaternion.Euler(0, -m_MinAngle, 0) * (point - m_Parent.GetLocalPosition());
            Vector3 secondPoint = m_Parent.GetLocalPosition() + Quaternion.Euler(0, m_MinAngle, 0) * (point - m_Parent.GetLocalPosition());

            SendSpellRequest(firstPoint, secondPoint);
        }

        // Returns false even after a request was sent.
        return false;
    }

    //##################################

    //##################################
    public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        if (!base.CreateSpell(gesture, false))
            return false;

        // Here the gesture's first and last points become the fan edges directly.
        Vector3 firstPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetFirstPoint());
        Vector3 secondPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());
        SendSpellRequest(firstPoint, secondPoint);

        return true;
    }

    //##################################
    protected override void UpdateFocusSpell()
    { }

    //##################################
    public override bool CanAutoAttackBack()
    {
        return false;
    }

    //##################################

    //##################################
    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        GameManager gameManager = GetGameManager();
        int damage = m_Damage;

        // Only the side that makes decisions counts hits and picks the damage. Other clients apply
        // the damage the server sent and return before SendSpellEffect.
        if (gameManager.IsResponsibleForDecisions())
        {
            if (m_Damage != 0)
            {
                int number = 0;

                if (m_RecentlyDamagedObjects.ContainsKey(target))
                    number = m_RecentlyDamagedObjects[target];

                // The counter grows on every call, including hits on targets that then turn out
                // not to be enemies.
                m_RecentlyDamagedObjects[target] = number + 1;

                // The first hit keeps full damage and later hits are scaled and truncated:
                // m_Damage 100 with m_DamageKoef 0.5 gives 100, then 50 for each further arrow on
                // that target.
                if (number != 0)
                    damage = (int)(damage * m_DamageKoef);

                // A reflected spell checks hostility against whoever reflected it instead of the
                // original caster.
                if (m_ReflectedParent == null)
                {
                    if (gameManager.IsMyEnemy(m_Parent, target))
                        target.DamageMob(this, ref flag, ref damage);
                    else return 0;
                }
                else
                {
                    if (gameManager.IsMyEnemy(m_ReflectedParent, target))
                        target.DamageMob(this, ref flag, ref damage);
                    else return 0;
                }
            }
        }
        else
        {
            damage = damageFromServer;
            target.DamageMob(this, ref flag, ref damage);
            return damage;
        }

        // Also reached with zero damage when m_Damage is 0, so the effect is still sent.
        SendSpellEffect(target, flag, (ushort)damage);

        return damage;
    }

    //#####################################
    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint, ref Vector3 thirdPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint, ref thirdPoint))
            return false;

        // Clearing here makes the per-target count cover only this volley.
        m_RecentlyDamagedObjects.Clear();
        CreateArrows(creationTime, firstPoint, secondPoint, thirdPoint);
        
        return true;
    }

    //##################################
    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.ArcherMassArrow,
            PrefabSpellsCommon.ArcherMassArrowEnemy);
    }

    //#####################################
    void CreateArrows(ushort creationTime, Vector3 playerPos, Vector3 firstPoint, Vector3 secondPoint)
    {
        GameManager gameManager = GetGameManager();

        // Negated gravity serves as the up direction for the projection, the launch height and the
        // arrow orientation.
        Vector3 gravity = -gameManager.m_PhysicsManager.GetGravityForPosition(playerPos);

        // Both edges are flattened onto the plane across up and normalised, so the fan angle
        // ignores any height difference.
        Vector3 point1 = PhysicsManager.GetLookVectorProjection(firstPoint - playerPos, gravity).normalized;
        Vector3 point2 = PhysicsManager.GetLookVectorProjection(secondPoint - playerPos, gravity).normalized;
        
        playerPos += gravity * 1.5f;

        float angle = Vector3.Angle(point1, point2);
        
        // Fans narrower than 5 degrees produce no arrows.
        if (angle < 5)
            return;

        PrefabBufferAdvanced.PrefabInfoBallObject info = null;
        GameObject newArrow = null;
        Quaternion dir;
        Vector3 pos = Vector3.zero;

        float k = 0;
        float m = 0;

        // The fan is too wide, so the lerp range is trimmed evenly at both ends by the excess
        // share. With an angle of 90, an m_MaxAngle of 60 and 5 arrows, o is 1/3 and the arrows
        // sit at 1/6, 2/6 up to 5/6 of the way from point1 to point2.
        if (angle > m_MaxAngle)
        {
            float d = angle - m_MaxAngle;
            float o = d / angle;

            m = o / 2f;
            k = (1f - o) / (m_arrowNum - 1);
        }
        else
        {
            if (angle < m_MinAngle)
            {
                // The fan is too narrow, so both edges are pushed apart along their difference. An
                // angle of 10 with an m_MinAngle of 20 gives a multiply of 0.5, which doubles the
                // gap between the edges.
                Vector3 diff = point1 - point2;
                float multiply = (m_MinAngle / angle - 1) / 2f;

                point1 += diff * multiply;
                point2 -= diff * multiply;
            }

            m = 0;
            k = 1f / (m_arrowNum - 1);
        }

        for (int i = 0; i < m_arrowNum; i++)
        {
            // Lerping and then normalising gives a unit direction; m advances by k only after it
            // has been used.
            pos = Vector3.Lerp(point1, point2, m).normalized;
            dir = Quaternion.LookRotation(pos, gravity);

            info = GetPrefab();
            info.m_Transform.rotation = dir;
            info.m_Transform.parent = gameManager.m_Spells;
            info.m_Transform.localPosition = playerPos;

            m += k;

            newArrow = info.m_GameObject;
            BallMovement movement = info.m_BallMovement;
            // Arrow velocity is the unit direction scaled by m_Velocity.
            movement.InitBall(GetPhysicsManager(), pos * m_Velocity);
            SpellTriggerBall trigger = CreateTriggerBall(info);

            // Only the deciding side arms the trigger; on other sides the arrow is visual only.
            if (gameManager.IsResponsibleForDecisions())
            {
                trigger.SetEffect(this);
                trigger.m_PassThroughMobs = m_PassThrough;
            }
            else
                trigger.DeactivateForClient();

            PrefabWasInstantiatedForSpell(newArrow, false);
            // Each arrow gets its own id, which is creationTime plus its index.
            gameManager.AddBallTrigger(newArrow, (ushort)(creationTime + i), this, movement);

            ChangeAnimationLifeTime(newArrow);
        }
    }

    //#####################################
    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // [charges] shows the arrow count.
        loc = loc.Replace("[charges]", m_arrowNum.ToString());

        return base.InsertParamsInLocalization(loc, player);
    }


};
