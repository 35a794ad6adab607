/*
 * Replays a recorded match from JSON onto the live scene. Init stores the record, whose state
 * object maps decimal frame numbers to per-object entries under chars and to frame-wide entries.
 * The caller then calls Play and drives ApplyNextFrame repeatedly, or jumps forward with
 * ChangeTime. Each ApplyFrame moves every tracked mob toward its next recorded position, with
 * smoothing and a velocity average for animation. On whole frames it also fires recorded spells,
 * buffs, deaths, flags, spawns and territory updates through the game manager. Stop and
 * ResetPlayer destroy mobs spawned during the replay and resurrect every other tracked object so
 * playback can restart.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;

public class GameRecordPlayer {
    private bool m_IsPlaying;
    /// <summary>
    /// At 1, each ApplyNextFrame call advances half a recorded frame. Any other value advances
    /// m_Speed / 2 whole frames per call with integer division, so 2 and 3 both give one frame and
    /// 4 gives two.
    /// </summary>
    public int m_Speed = 1;

    /// <summary>
    /// Per-mob smoothing state keyed by instance id; only mobs in here are moved by ApplyFrame.
    /// </summary>
    private Dictionary<ushort, MobAdditionalInfo> m_MobsInfo = new Dictionary<ushort, MobAdditionalInfo>();
    /// <summary>
    /// Mobs spawned by replayed mobs entries, kept so ResetPlayer can destroy them.
    /// </summary>
    private List<BaseObject> m_InstantiatedMobs = new List<BaseObject>();
    private JSONClass m_Json;
    private JSONClass m_JsonState;

    /// <summary>
    /// Half-step index: 0 on a whole frame, where recorded events are applied, and 1 on the
    /// in-between step used only at speed 1.
    /// </summary>
    private int m_FrameNum;

    //frames
    private ushort m_StartTime;
    /// <summary>
    /// m_StartTime stays 0, and Stop rewinds m_CurrentTime to it.
    /// </summary>
    private ushort m_FinishTime;
    private ushort m_CurrentTime;

    /// <summary>
    /// Holds the last applied position and its time in half-frames, plus recent velocities with the
    /// newest at index 0.
    /// </summary>
    private class MobAdditionalInfo {
        public int m_LastSavedFrame;
        public Vector3 m_LastSavedPosition;
        public Vector3[] m_LastVelocities;
    }

    private const int SavedStatesCount = 5;

    public void AddMob(ushort instanceId) {
        MobAdditionalInfo info = new MobAdditionalInfo();
        info.m_LastVelocities = new Vector3[SavedStatesCount];
        // Dictionary.Add throws if the id is already registered, so each id can be registered only
        // once.
        m_MobsInfo.Add(instanceId, info);
    }

    public void AddMobFromHouse(BaseObject mob) {
        m_InstantiatedMobs.Add(mob);
        AddMob(mob.m_InstanceId);
    }

    public void ResetPlayer(GameManager manager) {
        // Spawned mobs are untracked and destroyed before the resurrect pass, so that pass over
        // m_AllObjects no longer sees them.
        manager.m_Debris.RemoveAllDebris();

        foreach (var item in m_InstantiatedMobs) {
            m_MobsInfo.Remove(item.m_InstanceId);
            manager.RemoveObjectFromTracking(item);
            Object.Destroy(item.gameObject);
        }
        m_InstantiatedMobs.Clear();

        foreach (var item in manager.m_AllObjects) {
            var obj = item.Value;
            obj.RessurectObject(100);
        }

        manager.RemoveAllTriggers();
    }

    public void Init(JSONClass json) {
        m_Json = json;
        m_JsonState = m_Json["state"].AsObject;

        m_CurrentTime = m_StartTime = 0;
        m_FinishTime = (ushort) m_Json["p2"].AsInt;
        // ApplyNextFrame only acts while playing, so before Play this call leaves the scene
        // untouched.
        ApplyNextFrame();

        if (m_FinishTime == 0) {
            // A p2 of 0 makes the entry count of state the last frame.
            m_FinishTime = (ushort) m_JsonState.Count;
        }
    }

    public void Play() {
        m_IsPlaying = true;
    }

    public bool IsPlaying() {
        return m_IsPlaying;
    }

    public void Pause() {
        m_IsPlaying = false;
    }

    public void Stop() {
        m_IsPlaying = false;
        // Only the half-step and saved-frame counters are rewound here; the scene itself is
        // restored by ResetPlayer.
        m_CurrentTime = m_StartTime;

        ResetPlayer(GameManager.GetGameManager());

        m_FrameNum = 0;
        foreach (var info in m_MobsInfo.Values) {
            info.m_LastSavedFrame = 0;
        }
    }

    public float GetProgress() {
        // Example: frame 50 of 200 gives 0.25.
        return m_CurrentTime / (float) m_FinishTime;
    }

    public int GetCurrentFrame() {
        return m_CurrentTime;
    }

    public int GetTotalFrames() {
        return m_FinishTime;
    }

    public void ChangeTime(ushort newTime) {
        // Only forward jumps are applied; an earlier time is ignored. Example: going from 10 to 13
        // removes triggers and applies whole frames 11, 12 and 13 in turn, so the events of each
        // one fire.
        if (newTime >= m_CurrentTime) {
            int framesToApply = newTime - m_CurrentTime;
            for (int i = 0; i < framesToApply; ++i) {
                GameManager.GetGameManager().RemoveAllTriggers();
                m_FrameNum = 0;
                m_CurrentTime++;

                ApplyFrame();
            }
        }
    }

    public void ApplyFrame() {
        var manager = GameManager.GetGameManager();

        // Positions pass: for each tracked mob that is alive and initialized, find its next
        // recorded position within the current frame and the 9 after it.
        foreach (var item in m_MobsInfo) {
            ushort mobId = item.Key;

            GameMobBase mob = manager.GetMobById(mobId);
            if (mob != null && mob.IsDead() == false && mob.m_Initialized) {
                string mobIdStr = mobId.ToString();
                int foundMobStateInFrame = -1;

                Vector3 mobInterpolatedPos = Vector3.zero;
                Vector3 mobFuturePos = Vector3.zero;
                
                for (int frames = 0; frames < 10; ++frames) //20 steps length of the inertia , 10 - 2 STEP_LENGTH
                {
                    string frameNumStr = (m_CurrentTime + frames).ToString();
                    // Frames with no recorded entry are skipped; the first frame that has a pos
                    // for this mob wins.
                    if (!m_JsonState.ContainsKey(frameNumStr)) {
                        continue;
                    }

                    var frameCont = m_JsonState[frameNumStr].AsObject["chars"].AsObject;
                    if (frameCont.ContainsKey(mobIdStr)) {
                        JSONClass mobState = frameCont[mobIdStr].AsObject;
                        if (mobState.ContainsKey("pos")) {
                            JSONClass pos = mobState["pos"].AsObject;
                            mobInterpolatedPos = new Vector3Short((short) pos["x"].AsInt, (short) pos["y"].AsInt, (short) pos["z"].AsInt).GetFloatVector();
                            
                            // mobFuturePos receives the facing vector from GetForward of the
                            // recorded x, y and z; it sets the rotation below.
                            mobFuturePos = GameMobBase.GetForward(mobState["x"].AsInt, mobState["y"].AsInt, mobState["z"].AsInt);

                            // On the in-between half-step, the found state is nudged toward the
                            // next recorded state, up to 10 frames after it.
                            if (m_FrameNum == 1) {
                                int futureFrames = 0;
                                Vector3 mobFutureInterpPos = Vector3.zero;
                                Vector3 mobFutureForward = Vector3.zero;
                                for (int j = 1; j <= 10; ++j) {
                                    string futureknownFrame = (m_CurrentTime + frames + j).ToString();
                                    if (m_JsonState.ContainsKey(futureknownFrame)) {
                                        JSONClass futureFrameContecnt = m_JsonState[futureknownFrame]["chars"].AsObject;
                                        if (futureFrameContecnt.ContainsKey(mobIdStr)) {
                                            JSONClass futureMobState = futureFrameContecnt[mobIdStr].AsObject;
                                            if (futureMobState.ContainsKey("pos")) {
                                                JSONClass futurePos = futureMobState["pos"].AsObject;
                                                mobFutureInterpPos = new Vector3Short((short) futurePos["x"].AsInt, (short) futurePos["y"].AsInt, (short) futurePos["z"].AsInt).GetFloatVector();
                                                mobFutureForward = GameMobBase.GetForward(futureMobState["x"].AsInt, futureMobState["y"].AsInt, futureMobState["z"].AsInt);

                                                futureFrames = j;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (futureFrames != 0) {
                                    // Example: a next state 2 frames later gives lambda 0.25, so
                                    // position and facing become 0.75 of the found state plus 0.25
                                    // of the later one. A state 1 frame later gives the midpoint.
                                    float lambda = 0.5f / futureFrames;
                                    mobInterpolatedPos = (1 - lambda) * mobInterpolatedPos + lambda * mobFutureInterpPos;
                                    mobFuturePos = (1 - lambda) * mobFuturePos + lambda * mobFutureForward;
                                }
                            }

                            foundMobStateInFrame = frames;
                            break;
                        }
                    }
                }

                if (foundMobStateInFrame != -1) {
                    MobAdditionalInfo additionalInfo = m_MobsInfo[mobId];

                    // Times here are in half-frames. The new position is a weighted mean of two
                    // points: the last applied position, weighted by how far ahead the state was
                    // found, and the target, weighted by the half-frames since the last update.
                    // Example: last update at half-frame 20, now frame 11 step 0 so currFrame is
                    // 22, state found 1 frame ahead. The weights are 2 and 2, giving the midpoint.
                    // A state in the current frame gets weight 0 and lands exactly on the target.
                    int currFrame = 2 * m_CurrentTime + m_FrameNum;
                    int savedFrame = 2 * foundMobStateInFrame;
                    int deltaFrames = currFrame - additionalInfo.m_LastSavedFrame;
                    mobInterpolatedPos = (savedFrame * additionalInfo.m_LastSavedPosition + deltaFrames * mobInterpolatedPos) / (float) (savedFrame + deltaFrames);

                    // Speed is the displacement over the elapsed half-frames, each counted as half
                    // of OneSyncFrameTime().
                    Vector3 mobSpeed = (mobInterpolatedPos - additionalInfo.m_LastSavedPosition) / ((currFrame - additionalInfo.m_LastSavedFrame) * UnnyNet.OneSyncFrameTime() / 2);
                    additionalInfo.m_LastSavedFrame = currFrame;
                    additionalInfo.m_LastSavedPosition = mobInterpolatedPos;

                    Vector3 avgSpeed = Vector3.zero;
                    // Shift the history one slot older, dropping the oldest, while summing the
                    // four kept entries; with the new sample the mean covers 5 values. The history
                    // starts at zero, so the first sample yields one fifth of its speed.
                    for (int i = SavedStatesCount - 1; i > 0; --i) {
                        additionalInfo.m_LastVelocities[i] = additionalInfo.m_LastVelocities[i - 1];
                        avgSpeed += additionalInfo.m_LastVelocities[i];
                    }
                    additionalInfo.m_LastVelocities[0] = mobSpeed;
                    avgSpeed = (avgSpeed + mobSpeed) / SavedStatesCount;

                    // Animation gets the averaged speed split into forward and sideways parts,
                    // each as a fraction of the mob's normal movement velocity.
                    mob.m_MobAnimation.SetSpeedValue(Vector3.Dot(avgSpeed, mob.m_Transform.forward) / mob.m_NormalMovementVelocity, Vector3.Dot(avgSpeed, mob.m_Transform.right) / mob.m_NormalMovementVelocity);

                    // Velocity is cleared so the rigidbody adds no motion of its own on top of the
                    // replayed position.
                    mob.m_RigidBody.velocity = Vector3.zero;
                    mob.SetLocalPosition(mobInterpolatedPos);

                    Vector3 mobForward = mobFuturePos;
                    // A zero facing leaves the rotation unchanged. Otherwise the mob looks along
                    // it, with up opposite to the local gravity.
                    if (mobForward != Vector3.zero) {
                        Quaternion lookDirection = new Quaternion();
                        Vector3 gravityUp = -manager.m_PhysicsManager.GetGravityForPosition(mob.GetLocalPosition());
                        lookDirection.SetLookRotation(mobForward, gravityUp);
                        mob.m_Transform.rotation = lookDirection;
                    }
                }
            }
        }

        // Events pass: recorded actions fire only on whole frames, so at speed 1 each frame's
        // events run once rather than on both half-steps.
        if (m_FrameNum == 0) {
            string frameNumStr = m_CurrentTime.ToString();

            JSONClass frameContent = null;
            JSONClass charsContent = null;

            if (m_JsonState.ContainsKey(frameNumStr))
            {
                frameContent = m_JsonState[frameNumStr].AsObject;
                charsContent = frameContent["chars"].AsObject;
            }

            if (m_JsonState.ContainsKey(frameNumStr)) {

                ushort idKey;

                foreach (var item in charsContent) {
                    // Keys that do not parse as ushort are ignored.
                    if (ushort.TryParse(item.Key, out idKey)) {
                        var arenaObj = manager.GetObjectById(idKey);
                        if (arenaObj != null) {
                            JSONClass characterData = item.Value.AsObject;

                            if (characterData.ContainsKey("spells")) {
                                var spellArray = characterData["spells"].AsArray;

                                for (int i = 0; i < spellArray.Count; ++i) {
                                    var spell = spellArray[i].AsObject;

                                    // The spell call is chosen by the keys present: p3 selects the
                                    // three-point form, otherwise s selects SUseSpl2, otherwise
                                    // SUseSpl. spell_id and time come from the entry.
                                    if (spell.ContainsKey("p3")) {
                                        arenaObj.SUseSpl3((byte) spell["spell_id"].AsInt,
                                            new Vector3Short(spell["p1"]),
                                            new Vector3Short(spell["p2"]),
                                            new Vector3Short(spell["p3"]),
                                            (ushort) spell["time"].AsInt);
                                    }
                                    else if (spell.ContainsKey("s")) {
                                        arenaObj.SUseSpl2((byte) spell["spell_id"].AsInt,
                                            new Vector3Short(spell["p1"]),
                                            new Vector3Short(spell["p2"]),
                                            (ushort) spell["time"].AsInt);
                                    }
                                    else {
                                        arenaObj.SUseSpl((byte) spell["spell_id"].AsInt,
                                            new Vector3Short(spell["p1"]),
                                            new Vector3Short(spell["p2"]),
                                            (ushort) spell["time"].AsInt);
                                    }
                                }
                            }

                            if (characterData.ContainsKey("buffs")) {
                                var spellArray = characterData["buffs"].AsArray;

                                for (int i = 0; i < spellArray.Count; ++i) {
                                    var spell = spellArray[i].AsObject;

                                    arenaObj.SRB(
                                        (byte) spell["spell_id"].AsInt,
                                        (ushort) spell["parent"].AsInt,
                                        (byte) spell["reason"].AsInt);
                                }
                            }

                            // mbuff is an arena object index; an index whose object is not a
                            // MapBuff is skipped.
                            if (characterData.ContainsKey("mbuff")) {
                                MapBuff mapBuff = manager.m_ArenaManager.GetArenaObjectByIndex(characterData["mbuff"].AsInt) as MapBuff;
                                if (mapBuff != null) {
                                    mapBuff.Act2(arenaObj as GamePlayer);
                                }
                            }

                            if (characterData.ContainsKey("refl")) {
                                var reflArray = characterData["refl"].AsArray;

                                for (int i = 0; i < reflArray.Count; ++i) {
                                    var refl = reflArray[i].AsObject;

                                    arenaObj.SRflSpl((byte) refl["spell_id"].AsInt,
                                        (ushort) refl["time"].AsInt,
                                        (ushort) refl["parent"].AsInt,
                                        (ushort) refl["mob"].AsInt,
                                        new Vector3Short(refl["pos"]),
                                        new Vector3Short(refl["velocity"]),
                                        m_CurrentTime);
                                }
                            }

                            if (characterData.ContainsKey("deaths")) {
                                var deathArr = characterData["deaths"].AsArray;

                                // deaths holds a first value passed to SKill after the time, then
                                // optional killer and assist ids at positions 1 and 2, which
                                // default to 0.
                                ushort killerId = 0;
                                ushort assistId = 0;
                                if (deathArr.Count > 1) {
                                    killerId = (ushort) deathArr[1].AsInt;
                                    if (deathArr.Count > 2) {
                                        assistId = (ushort) deathArr[2].AsInt;
                                    }
                                }

                                // unchecked keeps the int-to-ushort casts wrapping rather than
                                // throwing if overflow checking is enabled.
                                unchecked
                                {
                                    arenaObj.SKill((ushort) m_CurrentTime, (ushort) deathArr[0].AsInt, killerId, assistId);
                                }
                            }

                            if (characterData.ContainsKey("res")) {
                                arenaObj.RessurectObject(100);
                            }

                            if (characterData.ContainsKey("flag_t")) {
                                ArenaFlag flag = manager.m_ArenaManager.GetArenaFlag((BaseObject.MobTag) characterData["flag_t"].AsInt);
                                if (flag != null) {
                                    flag.STF(arenaObj.m_InstanceId);
                                }
                                else {
                                    Debug.LogError("No such flag " + (BaseObject.MobTag) characterData["flag_t"].AsInt);
                                }
                            }

                            if (characterData.ContainsKey("flag_c")) {
                                ArenaFlag flag = manager.m_ArenaManager.GetArenaFlag((BaseObject.MobTag) characterData["flag_c"].AsInt);
                                if (flag != null) {
                                    flag.SCF();
                                }
                                else {
                                    Debug.LogError("No such flag " + (BaseObject.MobTag) characterData["flag_c"].AsInt);
                                }
                            }

                            if (characterData.ContainsKey("flag_d")) {
                                ArenaFlag flag = manager.m_ArenaManager.GetArenaFlag((BaseObject.MobTag) characterData["flag_d"].AsInt);
                                if (flag != null) {
                                    // The drop position is the carrier's position if the flag
                                    // follows a player, else the origin.
                                    Vector3 playerPos = flag.m_FollowingPlayer != null ? flag.m_FollowingPlayer.GetLocalPosition() : Vector3.zero;
                                    flag.SDF(arenaObj.m_InstanceId, playerPos, ArenaFlag.FlagDropReason.None);
                                }
                                else {
                                    Debug.LogError("No such flag " + (BaseObject.MobTag) characterData["flag_d"].AsInt);
                                }
                            }

                            if (characterData.ContainsKey("flag_r")) {
                                ArenaFlag flag = manager.m_ArenaManager.GetArenaFlag((BaseObject.MobTag) characterData["flag_r"].AsInt);
                                if (flag != null) {
                                    flag.SRF(arenaObj.m_InstanceId);
                                }
                                else {
                                    Debug.LogError("No such flag " + (BaseObject.MobTag) characterData["flag_r"].AsInt);
                                }
                            }
                        }
                        else {
                            // When the id names no live object, only a flag return is replayed,
                            // credited to the raw id.
                            JSONClass characterData = item.Value.AsObject;

                            if (characterData.ContainsKey("flag_r")) {
                                ArenaFlag flag = manager.m_ArenaManager.GetArenaFlag((BaseObject.MobTag) characterData["flag_r"].AsInt);
                                if (flag != null) {
                                    flag.SRF(idKey);
                                }
                                else {
                                    Debug.LogError("No such flag " + (BaseObject.MobTag) characterData["flag_r"].AsInt);
                                }
                            }

                        }
                    }
                }

                // Recorded spawns recreate mobs with their recorded instance id and register them
                // through AddMobFromHouse. This gives them smoothing state and gets them destroyed
                // on reset.
                if (frameContent.ContainsKey("mobs")) {
                    JSONArray mobArray = frameContent["mobs"].AsArray;

                    for (int i = 0; i < mobArray.Count; ++i) {
                        ushort mobInstanceId = (ushort) mobArray[i]["instanceid"].AsInt;

                        GameMobBase mob = manager.m_NetworkInstantiate.InstantiateMobEverywhere(
                            new Vector3Short(mobArray[i]["pos"]).GetFloatVector(),
                            (BaseObject.MobTag) mobArray[i]["team"].AsInt,
                            EnumHelper.ParseEnum<MobType>(mobArray[i]["type"]),
                            mobArray[i]["l"].AsInt,
                            0,
                            instanceId: mobInstanceId,
                            skin: mobArray[i]["skin"],
                            placementPosition: new Vector3(),
                            nickName: null);

                        AddMobFromHouse(mob);
                    }
                }

                if (frameContent.ContainsKey("buffs")) {

                    // Frame-wide buffs list arena object indices under s; each one that is a
                    // MapBuff gets Upd.
                    JSONArray buffsArr = frameContent["buffs"]["s"].AsArray;

                    for (int i = 0; i < buffsArr.Count; ++i) {
                        MapBuff mapBuff = manager.m_ArenaManager.GetArenaObjectByIndex(buffsArr[i].AsInt) as MapBuff;
                        if (mapBuff != null) {
                            mapBuff.Upd();
                        }
                    }
                }

                if (frameContent.ContainsKey("b_tr")) {
                    JSONArray buffsArr = frameContent["b_tr"].AsArray;

                    foreach (JSONNode item in buffsArr) {
                        var buffContent = item.AsObject;

                        // The entry itself is passed as the position source, alongside its named
                        // fields.
                        manager.SRmvBTr(
                            (ushort) buffContent["time"].AsInt,
                            (ushort) buffContent["parent"].AsInt,
                            new Vector3Short(buffContent),
                            (ushort) buffContent["id"].AsInt,
                            (byte) buffContent["spell_id"].AsInt,
                            (byte) buffContent["inst"].AsInt);
                    }
                }

                if (frameContent.ContainsKey("a_tr")) {
                    JSONArray buffsArr = frameContent["a_tr"].AsArray;

                    foreach (JSONNode item in buffsArr) {
                        var buffContent = item.AsObject;

                        manager.SRmvATr(
                            (ushort) buffContent["time"].AsInt,
                            (ushort) buffContent["parent"].AsInt,
                            (ushort) buffContent["id"].AsInt,
                            (byte) buffContent["spell_id"].AsInt,
                            (byte) buffContent["inst"].AsInt);
                    }
                }

                // Territory flags take a progress value p and a team; an unknown id is only
                // logged.
                if (frameContent.ContainsKey("flags")) {
                    JSONArray flagsArr = frameContent["flags"].AsArray;

                    foreach (JSONNode item in flagsArr) {
                        TerritoryFlag flag = manager.m_ArenaManager.GetTerritoryFlag(item["id"].AsInt);
                        if (flag != null) {
                            flag.SUPDP((byte) item["p"].AsInt, (byte) item["team"].AsInt);
                        }
                        else {
                            Debug.LogError("No such ter flag " + item["id"].AsInt);
                        }
                    }
                }

                // Each update entry passes one team's flag count and score to the arena manager.
                if (frameContent.ContainsKey("update")) {
                    JSONArray updateArr = frameContent["update"].AsArray;

                    foreach (JSONNode item in updateArr) {
                        manager.m_ArenaManager.ServerUpdateTerrotoryControlInfo(
                            (byte) item["team"].AsInt,
                            (byte) item["flags"].AsInt,
                            (ushort) item["scores"].AsInt);
                    }
                }
            }
        }
    }

    public void ApplyNextFrame() {
        if (m_IsPlaying) {
            if (m_Speed == 1) {
                // At speed 1 the half-step toggles 0, 1, 0 and so on, and time advances on each
                // return to 0, so two calls play one recorded frame.
                m_FrameNum = (m_FrameNum + 1) % 2;
                if (m_FrameNum == 0) {
                    m_CurrentTime++;
                }

                ApplyFrame();
            }
            else {
                // At other speeds only whole frames are applied, so half-step interpolation is
                // skipped.
                m_FrameNum = 0;
                for (int i = 0; i < m_Speed / 2; ++i) {
                    m_CurrentTime++;

                    ApplyFrame();
                }
            }

            // This check runs after applying, so fast speeds can run past m_FinishTime. From frame
            // 99 of 100 at speed 4, frames 100 and 101 are applied before pausing.
            if (m_CurrentTime >= m_FinishTime) {
                Pause();
                GameManager.GetGameManager().RemoveAllTriggers();
            }
        }
    }
}
