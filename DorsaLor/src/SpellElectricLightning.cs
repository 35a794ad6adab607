/*
 * Fires a fan of three ball projectiles from the caster between two aim directions, and lowers the
 * damage each time one target is hit again. Gestures become aim points that are sent to the
 * server. CreateSpellFromServer clears the hit counts in m_AttackedTargets and spawns the balls
 * through CreateLightnings. On the deciding side, a ball that stops is turned back toward its
 * launcher by ReturnBall and the reflection is reported. ReflectSpellFromServer does the same for
 * reflections that involve no mob, and BallWasReturned then destroys the ball trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSONExt;
using static GameGestures;

//molnii
public class SpellElectricLightning : SpellBallBase, ICloneSpell {
  private float m_DecreaseDamage;
  private float m_MaxAngle;
  private float m_MinDamage;
  private float m_MinAngle;
  /// <summary>
  /// Must stay at least 2, because CreateLightnings divides the fan by LightningsCount - 1 to get
  /// the spacing between balls.
  /// </summary>
  private byte LightningsCount = 3;//количество молний
  /// <summary>
  /// Smallest allowed perpendicular distance from the caster to the line through a swipe's
  /// projected end points, checked in isTestCorrect.
  /// </summary>
  private float m_MinDist = 0.3f;

  /// <summary>
  /// Keyed by m_InstanceId and cleared at each new cast, so the counts cover one volley.
  /// </summary>
  private Dictionary<ushort, int> m_AttackedTargets = new Dictionary<ushort, int>();//уже атакованные цели и кол-во их атак

  public SpellElectricLightning(JSONClass json, JSONClass baseJson)
    : base(json, baseJson) {
      // Config keys map as follows: effectvalue is the damage drop per earlier hit, condition is
      // the widest fan angle, min is the floor of the damage multiplier and basevalue is the
      // narrowest fan angle.
      m_DecreaseDamage = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
      // Copied into each ball trigger's m_PassThroughMobs in CreateLightnings.
      m_PassThrough = true;
      m_MaxAngle = ElementBase.GetValueForKey("condition", json, baseJson).AsFloat;
      m_MinDamage = ElementBase.GetValueForKey("min", json, baseJson).AsFloat;
      m_MinAngle = ElementBase.GetValueForKey("basevalue", json, baseJson).AsFloat;
    }

  public float GetCloneDistance() {
    return 0;
  }

  protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0) {
    var startDamage = _DamagePowered;
    // The first hit records a count of 1 and deals full damage. Later hits scale by 1 -
    // m_DecreaseDamage * count, never below m_MinDamage, rounded to nearest. Example: 100 damage,
    // decrease 0.2, floor 0.5 gives 80 on the second hit, 60 on the third, then 50.
    if (m_AttackedTargets.ContainsKey(target.m_InstanceId)) {
      int count = m_AttackedTargets[target.m_InstanceId];
      _DamagePowered = (int)(_DamagePowered * Mathf.Max(1 - m_DecreaseDamage * count, m_MinDamage) + 0.5f);
      m_AttackedTargets[target.m_InstanceId] = count + 1;
    }
    else
      m_AttackedTargets.Add(target.m_InstanceId, 1);

    int ret = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);  
    // Restores the unscaled value so this target's reduction does not carry over to the next
    // target's hit.
    _DamagePowered = startDamage;
    return ret;
  }

  /// <summary>
  /// Sends the caster position plus two points made by turning the caster-to-target offset 30
  /// degrees each way around the Y axis.
  /// </summary>
  public override void CastSpell (BaseObject target, global::DorsaLor.Mobs.Welrora.Sensor.Intellect intellect) {
		m_Parent.SendSpellRequest (this, m_Parent.GetLocalPosition (),
			m_Parent.GetLocalPosition () + Quaternion.Euler (0, -30f, 0) * (target.GetLocalPosition () - m_Parent.GetLocalPosition ()),
			m_Parent.GetLocalPosition () + Quaternion.Euler (0, 30f, 0) * (target.GetLocalPosition () - m_Parent.GetLocalPosition ()));
  }


  private bool isTestCorrect(GestureTouch gesture) {
    var firstPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetFirstPoint());
    var lastPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());

    var firstVector = firstPoint - m_Parent.m_Transform.position;
    var secondVector = lastPoint - m_Parent.m_Transform.position;
    
    // The cross product with the swipe's unit direction gives the caster's perpendicular distance
    // to the swipe line. Equal end points normalize to zero, give 0 and so fail.
    var dist = Vector3.Cross(firstVector, (secondVector - firstVector).normalized).magnitude;
    if(dist < m_MinDist)
      return false;


    var angle = Vector3.Angle(firstVector, secondVector);
    if (angle > 5f)
      return true;

    return false;
  }

  /// <summary>
  /// A swipe that passes isTestCorrect aims from its own end points through CreateSpell. Any other
  /// swipe, or a swipe from the person, aims at points turned m_MinAngle either side of its end.
  /// Every path returns false.
  /// </summary>
  public override bool CheckGesture(GestureTouch gesture) {
    if (gesture.type == GestureType.Swipe && isTestCorrect(gesture))
      this.CreateSpell(gesture);
    else if (gesture.type == GestureType.Swipe || gesture.type == GestureType.SwipeFromPerson) {
      if (!base.CreateSpell(gesture, false))
        return false;

      var lastPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());
      // Both values are points: the caster position plus the caster-to-end offset rotated by
      // -m_MinAngle and +m_MinAngle around Y. With m_MinAngle 20 they sit 40 degrees apart.
      var firstVector = m_Parent.GetLocalPosition() + Quaternion.Euler(0, -m_MinAngle, 0) * (lastPoint - m_Parent.GetLocalPosition());
      var secondVector = m_Parent.GetLocalPosition() + Quaternion.Euler(0, m_MinAngle, 0) * (lastPoint - m_Parent.GetLocalPosition());

      this.SendSpellRequest(firstVector, secondVector);
    }

      
    return false;
  }

  public override bool CreateSpell(GestureTouch gesture, bool sendCustomRequest = true) {
    if (!base.CreateSpell(gesture, false))
      return false;

    var firstPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetFirstPoint());
    var lastPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetLastPoint());

    SendSpellRequest(firstPoint, lastPoint);

    return true;
  }

  /// <summary>
  /// Only reflections without a mob are handled here. These return true even when no ball matches
  /// the time and parent; reflections off a mob return false.
  /// </summary>
  public override bool ReflectSpellFromServer(ushort reflectionTime, ushort objTime, ushort objParent, BaseObject mob, Vector3 reflectionPosition, Vector3 reflectionVelocity) {
    if (mob == null) {
      var obj = GetGameManager().GetBallTriggerById(objTime, objParent);
      if (obj != null)
        ReturnBall(reflectionTime, obj, reflectionPosition);

      return true;
    }
    return false;
  }

  private PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab(Vector3 pos, Quaternion q) {
    return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.Lightning, PrefabSpellsCommon.LightningEnemy, pos, q);
  }

  public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint, ref Vector3 thirdPoint) {
    if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint, ref thirdPoint))
      return false;

    // Each volley starts with empty hit counts, so the damage reduction never spans casts.
    m_AttackedTargets.Clear();

    // The first server point is used as the launch origin and the next two as the aim points.
    CreateLightnings(creationTime , firstPoint, secondPoint, thirdPoint);
    
    return true;
  }

  /// <summary>
  /// Stop callback set on the deciding side: instead of being destroyed, the ball is turned back at
  /// the current server time and the reflection is sent to the server.
  /// </summary>
  private void BallWasStopped(SpellTriggerBall trigger, SpellTrigger.DestroyType type, BaseObject target, Vector3Short direction) {
    ReturnBall(UnnyNet.m_ServerTime, trigger.gameObject, trigger.m_Transform.localPosition);
    m_Parent.ReflectSpellOnServer(this, trigger.gameObject, 0, trigger.m_Transform.localPosition, Vector3.zero);
  }

  private void ReturnBall(ushort reflectionTime, GameObject obj, Vector3 reflectionPosition) {
    var ballMovement = obj.GetComponent<BallMovement>();
    if (ballMovement != null)
      ballMovement.TurnOffMovement();

    obj.transform.localPosition = reflectionPosition;

    var script = obj.AddComponent<ReturnBallEffect>();
    script.m_Destination = ballMovement.m_ParentWhoLaunched.m_Transform;
    // Return time is the shorter of m_FlightDistance and the current distance to the caster,
    // divided by m_Velocity. Example: distance 4, flight distance 10 and velocity 8 give 0.5.
    script.m_ReturnTime = Mathf.Min(m_FlightDistance, (m_Parent.m_Transform.position - obj.transform.position).magnitude) / m_Velocity;
    script.m_EventBallWasReturned = BallWasReturned;
  }

  private void BallWasReturned(GameObject obj) {
    GetGameManager().DestroyBallTrigger(obj, SpellTrigger.DestroyType.Normal);
  }

  private void CreateLightnings(ushort creationTime, Vector3 playerPos, Vector3 firstPoint, Vector3 secondPoint) {

    // Negated gravity is the local up direction. Both aim vectors are projected against it before
    // their angle is measured, and the balls spawn 1.5 units up from the origin.
    var gravity = - GetGameManager().m_PhysicsManager.GetGravityForPosition(playerPos);

    var firstVector = PhysicsManager.GetLookVectorProjection(firstPoint - playerPos, gravity);
    var secondVector = PhysicsManager.GetLookVectorProjection(secondPoint - playerPos, gravity);

    playerPos += gravity * 1.5f;

    //угол между векторами
    var angle = Vector3.Angle(firstVector, secondVector); 
    if (angle < 5f) //если они слишком близки
      return;

    Quaternion q;
    Vector3 launchVector = Vector3.zero;

    float spaceBetweenLightnings = 0;
    float firstPoz = 0;
    float difer = 0;
    float leftAngle = 0;

    // A fan that is too wide is trimmed to m_MaxAngle and centred. Example: angle 90 and
    // m_MaxAngle 60 give anglePos 1/3, a start of 1/6 and a step of 1/3, so balls fly at 15, 45
    // and 75 degrees from the first vector.
    if (angle > m_MaxAngle) {
      leftAngle = angle - m_MaxAngle;//углы, которые выходят за m_MaxAngle
      var anglePos = leftAngle / angle;//доля угла, в которой молнии не создаются
      firstPoz = anglePos / 2;//позиция, с которой создается крайняя левая молния

      spaceBetweenLightnings = (1 - anglePos) / (LightningsCount - 1);
    }
    else {
      if (angle < m_MinAngle) {//если угол между векторами меньше m_MinAngle - разворачиваем векторы друг от друга
        var difer2 = firstVector - secondVector;//разница между векторами
        // Moves both ends apart along their difference so the gap grows m_MinAngle/angle times.
        // Example: angle 10 and m_MinAngle 30 give tempAngle 1, which triples the gap.
        var tempAngle = (m_MinAngle / angle - 1) / 2;
        firstVector = firstVector + difer2 * tempAngle;//ставим первый вектор
        secondVector = secondVector - difer2 * tempAngle;
      }
      firstPoz = 0;
      // Inside the range the balls span the whole angle, at Slerp fractions 0, 0.5 and 1.
      spaceBetweenLightnings = 1f / (LightningsCount - 1);
    }

    var owner = m_Parent.GiveSpellRealParent();

    PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricMuzzle, owner.m_Transform, m_Parent.GetSkinForSpells());

    PrefabBufferAdvanced.PrefabInfoBallObject realPrefab = null;
    for (int i = 0; i < LightningsCount; i++)//начинаем создание молний
    {

      launchVector = Vector3.Slerp(firstVector, secondVector, firstPoz).normalized;
      // The rotation keeps up along negated gravity, and the ball's velocity is this unit
      // direction times m_Velocity.
      q = Quaternion.LookRotation(launchVector, gravity);

      realPrefab = GetPrefab(playerPos, q);
      Transform tempTransform = realPrefab.m_Transform;
      tempTransform.parent = GetGameManager().m_Spells;
      tempTransform.localPosition = playerPos;


      firstPoz += spaceBetweenLightnings;

      var ballMovement = realPrefab.m_BallMovement;
      ballMovement.InitBall(GetPhysicsManager(), launchVector * m_Velocity);
      ballMovement.m_ParentWhoLaunched = owner;

      var trigger = realPrefab.m_TriggerBall;
      // Only the deciding side gives balls the effect, pass-through and the stop callback; other
      // clients deactivate the trigger.
      if (GetGameManager().IsResponsibleForDecisions()) {
        trigger.SetEffect(this);
        trigger.m_PassThroughMobs = m_PassThrough;
        trigger.SetInsteadDestroyCallback(BallWasStopped);
      } else
        trigger.DeactivateForClient();

      PrefabWasInstantiatedForSpell(realPrefab.m_GameObject);

      // Each ball is registered under creationTime + i, so one volley's balls get distinct ids.
      // The ushort cast wraps past 65535.
      GetGameManager().AddBallTrigger(realPrefab.m_GameObject, (ushort) (creationTime + i), this, ballMovement);
    }
  }

  protected override GameObject GetHitPrefab() {
    return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EB_Hit, m_Parent.GetSkinForSpells());
  }
}
