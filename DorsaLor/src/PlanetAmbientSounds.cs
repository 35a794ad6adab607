/*
 * Plays the game's interface and event sounds through one instance that Init obtains from a
 * client-only prefab. Most static entry points check for that instance and do nothing without it,
 * but PlayBuildingSelection, PlayBuildingDropped and StopLoopedSound need it to exist. Every
 * one-shot sound goes through PlayBuildingSound on the object's own AudioSource, and PlayDenySound
 * and PlayBuildingMove share a 0.1-second throttle. Looped sounds alternate between two added
 * sources and crossfade when the clip changes. Init also starts the background-music prefab for
 * the current game mode and applies the saved master volume, which ChangeSoundsVolume toggles.
 */
using System.Collections;
using UnityEngine;
using DorsaLor.Scripts;

public class PlanetAmbientSounds : MonoBehaviour
{
    /// <summary>
    /// Clips played when a building of the matching type is selected, mapped in
    /// PlayBuildingSelectionPrivate. PlayChangeAvailabilitySound also reuses m_Mortair.
    /// </summary>
    public AudioClip m_MainHouse;
    public AudioClip m_House;
    public AudioClip m_GoldMine;
    public AudioClip m_MagicMine;
    public AudioClip m_Arena;
    public AudioClip m_SummonerPortal;
    public AudioClip m_HeroAltar;
    public AudioClip m_MagicShip;
    public AudioClip m_FireTower;
    public AudioClip m_Mortair;
    public AudioClip m_IceTower;
    public AudioClip m_MagicWall;
    public AudioClip m_AltarFire;
    public AudioClip m_AltarWater;
    public AudioClip m_AltarHuman;

    /// <summary>
    /// Clips played when a building is dropped. GoldMine, MagicMine and MagicCore have no entry in
    /// PlayBuildingDroppedPrivate, so dropping them is silent.
    /// </summary>
    public AudioClip m_DropMainHouse;
    public AudioClip m_DropHouse;
    public AudioClip m_DropArena;
    public AudioClip m_DropSummonerPortal;
    public AudioClip m_DropHeroAltar;
    public AudioClip m_DropFireTower;
    public AudioClip m_DropMortair;
    public AudioClip m_DropIceTower;
    public AudioClip m_DropMagicWall;
    public AudioClip m_DropMagicShip;
    public AudioClip m_DropAltarFire;
    public AudioClip m_DropAltarWater;
    public AudioClip m_DropAltarHuman;

    /// <summary>
    /// m_DenySound also serves road and texture edits, and m_BuildingMove serves tree edits and
    /// PlayItemAddDefault.
    /// </summary>
    public AudioClip m_ButtonClick;
    public AudioClip m_BuildingMove;
    public AudioClip m_ButtonSpeedUp;
    public AudioClip m_CollectGold;
    public AudioClip m_CollectMagic;
    public AudioClip m_DenySound;

    public AudioClip m_AskForArena;
    public AudioClip m_ArenaInvitation;
    public AudioClip m_CaptureFlag;
    public AudioClip m_LoseFlag;
    public AudioClip m_CaptureTerritory;
    public AudioClip m_LoseTerritoryTerritory;

    public AudioClip m_GetBuffSpeed;
    public AudioClip m_GetBuffDamage;
    public AudioClip m_GetBuffArmor;
    public AudioClip m_GetBuffHeal;

    public AudioClip m_TakeFlag;
    public AudioClip m_TakeFlagEnemy;

    public AudioClip m_PartyInvitation;
    public AudioClip m_PartyJoined;

    public AudioClip m_AddHill;
    public AudioClip m_DestroyHill;

    public AudioClip m_CollectSpell;

    /// <summary>
    /// Used for every one-shot sound; the two looped sources are added in Awake, so a loop never
    /// shares its clip or volume.
    /// </summary>
    AudioSource m_BuildingsSource;
    AudioSource m_LoopedSource;
    AudioSource m_LoopedSource2;

    /// <summary>
    /// Which looped source (1 or 2) is current. PlayLoopedSound flips it on each crossfade, and
    /// StopLoopedSound stops only that one.
    /// </summary>
    int m_CurrentLoopedSource = 1;

    /// <summary>
    /// Target volume of the current loop; during a crossfade the two sources' volumes add up to
    /// this value.
    /// </summary>
    const float LoopedVolume = 0.5f;
    /// <summary>
    /// Multiplies every one-shot volume. At 1 it leaves the per-call scale as given, so a 2.0 call
    /// plays at 2.0.
    /// </summary>
    const float GlobalVolumeScale = 1f;

    /// <summary>
    /// Assigned in Init from the spawned prefab, not in Awake, so the static methods use only that
    /// prefab's component.
    /// </summary>
    static PlanetAmbientSounds m_Instance;
    /// <summary>
    /// Music object Init spawned for the current mode; StopBackgroundMusic hands it back to
    /// PrefabsBuffer.
    /// </summary>
    static GameObject m_BackgroundMusic;

    /// <summary>
    /// Manager from the last Init. A repeat call with the same manager restarts the music instead
    /// of looking the instance up again.
    /// </summary>
    static GameManager m_MyGameManager;

    /// <summary>
    /// Realtime of the last throttled sound that actually played.
    /// </summary>
    static float m_LastSoundTime = 0;

    void Awake()
    {
        m_BuildingsSource = gameObject.GetComponent<AudioSource>();
        m_LoopedSource = gameObject.AddComponent<AudioSource>();
        m_LoopedSource.loop = true;
        // A spatialBlend of 0 makes the loop 2D, so the listener's position does not change its
        // loudness; playOnAwake stays off until PlayLoopedSound assigns a clip.
        m_LoopedSource.spatialBlend = 0;
        m_LoopedSource.playOnAwake = false;

        m_LoopedSource2 = gameObject.AddComponent<AudioSource>();
        m_LoopedSource2.loop = true;
        m_LoopedSource2.spatialBlend = 0;
        m_LoopedSource2.playOnAwake = false;
    }

    void PlayBuildingSound(AudioClip clip, float scale = 1)
    {
        // PlayOneShot lets clips overlap on one source instead of cutting each other off, and
        // scale multiplies GlobalVolumeScale.
        m_BuildingsSource.PlayOneShot(clip, GlobalVolumeScale * scale);
    }

    /// <summary>
    /// Plays an arbitrary clip, or nothing before Init has created the instance.
    /// </summary>
    public static void PlayOneSound(AudioClip clip, float scale = 1)
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(clip, scale);
        }
    }
	

    public static void PlayItemAddSpells()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_CollectSpell);
        }
    }

    public static void PlayItemAddDefault()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_BuildingMove);
        }
    }

    public static void PlayAddHillSound()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_AddHill);
        }
    }

    public static void PlayRemoveHillSound()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_DestroyHill);
        }
    }

    /// <summary>
    /// Tree edits borrow the throttled building-move sound.
    /// </summary>
    public static void PlayAddTreeSound()
    {
        PlayBuildingMove();
    }

    public static void PlayRemoveTreeSound()
    {
        PlayBuildingMove();
    }

    /// <summary>
    /// Road and texture edits reuse the deny sound, so they share its 0.1-second throttle.
    /// </summary>
    public static void PlayAddRoadSound()
    {
        PlayDenySound();
    }

    public static void PlayChangeTextureSound()
    {
        PlayDenySound();
    }

    public static void PlayChangeAvailabilitySound()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_Mortair);
        }
    }

    public static void PlayFlagCaptured()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_CaptureFlag);
        }
    }

    public static void PlayFlagWasTaken()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_TakeFlag);
        }
    }

    public static void PlayFlagWasTakenByEnemies()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_TakeFlagEnemy);
        }
    }

    public static void PlayFlagCapturedByEnemies()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_LoseFlag);
        }
    }

    public static void PlayTerritoryCaptured()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_CaptureTerritory);
        }
    }

    public static void PlayTerritoryCapturedByEnemies()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_LoseTerritoryTerritory);
        }
    }

    public static void PlayBuffSpeedSound()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_GetBuffSpeed);
        }
    }

    public static void PlayBuffDamageSound()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_GetBuffDamage);
        }
    }

    public static void PlayBuffArmorSound()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_GetBuffArmor);
        }
    }

    public static void PlayBuffHealSound()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_GetBuffHeal);
        }
    }

    public static void PlayAskForArena()
    {
        if (m_Instance != null)
        {
            // Arena and party invitations play at twice the normal scale.
            m_Instance.PlayBuildingSound(m_Instance.m_AskForArena, 2.0f);
        }
    }

    public static void PlayArenaInvitation()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_ArenaInvitation, 2.0f);
        }
    }

    public static void PlayPartyInvitation()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_PartyInvitation, 2.0f);
        }
    }

    public static void PlayPartyJoined()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_PartyJoined, 2.0f);
        }
    }

    void PlayBuildingSelectionPrivate(BuildingType type)
    {
        // Building types not listed fall through and play nothing; MagicMine and MagicCore share
        // one clip.
        switch (type)
        {
            case BuildingType.MainHouse:
                PlayBuildingSound(m_MainHouse);
                break;
            case BuildingType.House:
                PlayBuildingSound(m_House);
                break;
            case BuildingType.GoldMine:
                PlayBuildingSound(m_GoldMine);
                break;
            case BuildingType.MagicMine:
            case BuildingType.MagicCore:
                PlayBuildingSound(m_MagicMine);
                break;
            case BuildingType.ArenaPortal:
                PlayBuildingSound(m_Arena);
                break;
            case BuildingType.CreaturesPortal:
                PlayBuildingSound(m_SummonerPortal);
                break;
            case BuildingType.HeroAltar:
                PlayBuildingSound(m_HeroAltar);
                break;
            case BuildingType.Rocket:
                PlayBuildingSound(m_MagicShip);
                break;

            case BuildingType.FireHouse:
                PlayBuildingSound(m_AltarFire);
                break;
            case BuildingType.WaterHouse:
                PlayBuildingSound(m_AltarWater);
                break;
            case BuildingType.AntimageHouse:
                PlayBuildingSound(m_AltarHuman);
                break;

            case BuildingType.Mortair:
                PlayBuildingSound(m_Mortair);
                break;
            case BuildingType.FrostTower:
                PlayBuildingSound(m_IceTower);
                break;
            case BuildingType.Tower:
                PlayBuildingSound(m_FireTower);
                break;
            case BuildingType.Gates:
                PlayBuildingSound(m_MagicWall);
                break;
        }
    }

    public static void PlayBuildingSelection(BuildingType type)
    {
        // Dereferences m_Instance directly, so Init must have set it first.
        m_Instance.PlayBuildingSelectionPrivate(type);
    }

    void PlayBuildingDroppedPrivate(BuildingType type)
    {
        switch (type)
        {
            case BuildingType.MainHouse:
                PlayBuildingSound(m_DropMainHouse);
                break;
            case BuildingType.House:
                PlayBuildingSound(m_DropHouse);
                break;
            case BuildingType.ArenaPortal:
                PlayBuildingSound(m_DropArena);
                break;
            case BuildingType.CreaturesPortal:
                PlayBuildingSound(m_DropSummonerPortal);
                break;
            case BuildingType.HeroAltar:
                PlayBuildingSound(m_DropHeroAltar);
                break;
            case BuildingType.Rocket:
                PlayBuildingSound(m_DropMagicShip);
                break;


            case BuildingType.FireHouse:
                PlayBuildingSound(m_DropAltarFire);
                break;
            case BuildingType.WaterHouse:
                PlayBuildingSound(m_DropAltarWater);
                break;
            case BuildingType.AntimageHouse:
                PlayBuildingSound(m_DropAltarHuman);
                break;

            case BuildingType.Mortair:
                PlayBuildingSound(m_DropMortair);
                break;
            case BuildingType.Tower:
                PlayBuildingSound(m_DropFireTower);
                break;
            case BuildingType.FrostTower:
                PlayBuildingSound(m_DropIceTower);
                break;
            case BuildingType.Gates:
                PlayBuildingSound(m_DropMagicWall);
                break;
        }
    }

    public static void PlayBuildingDropped(BuildingType type)
    {
        // Same precondition as PlayBuildingSelection: m_Instance must already be set.
        m_Instance.PlayBuildingDroppedPrivate(type);
    }

    public static void PlayButtonClick()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_ButtonClick);
        }
    }

    public static void PlayCollectMagic()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_CollectMagic);
        }
    }

    public static void PlayDenySound()
    {
        // The && stops at a missing instance, so CanIPlaySound and its timestamp are untouched
        // when nothing could play.
        if (m_Instance != null && CanIPlaySound())
        {
            m_Instance.PlayBuildingSound(m_Instance.m_DenySound);
        }
    }

    public static void PlaySpeedUpConstruction()
    {
        if (m_Instance != null)
        {
            m_Instance.PlayBuildingSound(m_Instance.m_ButtonSpeedUp);
        }
    }

    /// <summary>
    /// Lets a sound through only when more than 0.1 s of real time has passed since the last one
    /// that played. A move at 10.00 lets a deny at 10.05 be dropped, and one at 10.12 plays and
    /// moves the mark; rejected calls do not move it.
    /// </summary>
    static bool CanIPlaySound()
    {
        float newSoundTime = Time.realtimeSinceStartup;
        if ((newSoundTime - m_LastSoundTime) > 0.1)
        {
            m_LastSoundTime = newSoundTime;
            return true;
        }

        return false;
    }

    public static void PlayBuildingMove()
    {
        if (m_Instance != null && CanIPlaySound())
        {
            m_Instance.PlayBuildingSound(m_Instance.m_BuildingMove);
        }
    }

    /// <summary>
    /// Fades the new source up to LoopedVolume over 6 frames, one step per frame. Step 1 gives new
    /// 0.5/6 ≈ 0.083 and current ≈ 0.417; step 6 gives new 0.5 and current 0. The old source is
    /// then silenced and stopped.
    /// </summary>
    IEnumerator CrossFade(AudioSource currentS, AudioSource newS)
    {
        // The first volume step runs in this same frame, before the first yield, so the new source
        // is set to its starting level at once.
        newS.Play();

        int stepCount = 6;
        for (int i = 0; i < stepCount; ++i)
        {
            newS.volume = LoopedVolume * (float)(i + 1) / (float)stepCount;
            currentS.volume = LoopedVolume - newS.volume;

            yield return new WaitForEndOfFrame();
        }

        // Stopping the old source means it next plays from the start with whatever clip the next
        // fade gives it.
        currentS.volume = 0;
        currentS.Stop();
        newS.volume = LoopedVolume;
    }

    /// <summary>
    /// Swaps the looped background clip. An idle current source just starts the clip at full looped
    /// volume. A different clip goes onto the other source, which fades in while the current one
    /// fades out. The same clip already playing is left alone.
    /// </summary>
    public static void PlayLoopedSound(AudioClip clip)
    {
        if (m_Instance == null)
        {
            return;
        }

        if (m_Instance.m_CurrentLoopedSource == 1)
        {
            if (!m_Instance.m_LoopedSource.isPlaying)
            {
                m_Instance.m_LoopedSource.clip = clip;
                m_Instance.m_LoopedSource.volume = LoopedVolume;
                m_Instance.m_LoopedSource.Play();

            }
            else if (m_Instance.m_LoopedSource.clip != clip)
            {
                m_Instance.m_LoopedSource2.clip = clip;
                // Cancels a fade still in progress so two coroutines never drive the same pair of
                // sources.
                m_Instance.StopAllCoroutines();
                m_Instance.StartCoroutine(m_Instance.CrossFade(m_Instance.m_LoopedSource, m_Instance.m_LoopedSource2));
                // Marks the source fading in as current, so the next call compares against its
                // clip.
                m_Instance.m_CurrentLoopedSource = 2;
            }
        }
        else
        {
            if (!m_Instance.m_LoopedSource2.isPlaying)
            {
                m_Instance.m_LoopedSource2.clip = clip;
                m_Instance.m_LoopedSource2.volume = LoopedVolume;
                m_Instance.m_LoopedSource2.Play();
            }
            else if (m_Instance.m_LoopedSource2.clip != clip)
            {
                m_Instance.m_LoopedSource.clip = clip;
                m_Instance.StopAllCoroutines();
                m_Instance.StartCoroutine(m_Instance.CrossFade(m_Instance.m_LoopedSource2, m_Instance.m_LoopedSource));
                m_Instance.m_CurrentLoopedSource = 1;
            }
        }
    }

    public static void StopLoopedSound()
    {
        // Stops only the current source; a fade still running can keep the other one audible until
        // it ends.
        if (m_Instance.m_CurrentLoopedSource == 1)
        {
            m_Instance.m_LoopedSource.Stop();
        }
        else
        {
            m_Instance.m_LoopedSource2.Stop();
        }
    }

    public static void StopBackgroundMusic()
    {
        // Clearing the reference makes repeated calls do nothing.
        if (m_BackgroundMusic != null)
        {
            PrefabsBuffer.LetPrefabGo(m_BackgroundMusic);
            m_BackgroundMusic = null;
        }
    }

    /// <summary>
    /// Sets up sound for a game manager: it finds or reuses the instance, starts the mode's music,
    /// and applies the saved volume. With a null manager only the volume is applied.
    /// </summary>
    public static void Init(GameManager manager)
    {
        if (manager != null)
        {
            // With the same manager as before, the old music is released, and the mode check below
            // spawns it again.
            if (m_MyGameManager == manager)
            {
                if (m_BackgroundMusic != null)
                {
                    StopBackgroundMusic();
                }
            }
            else
            {
                m_BackgroundMusic = null;
                // A new instance is fetched when there is none or its object has been deactivated.
                if (null == m_Instance || !m_Instance.gameObject.activeSelf)
                {
                    var player = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.PlanetAmbientSounds);
                    if (player == null)
                    {
                        // Without the prefab the method returns before the mode music and the
                        // volume step.
                        return;
                    }

                    m_Instance = player.GetComponent<PlanetAmbientSounds>();
                    m_MyGameManager = manager;
                    PrefabManager.GetLocalizedStuff(LocalizedStuff.Announcer);
                }
                // Also covers the case where an active instance already existed and only the
                // manager changed.
                m_MyGameManager = manager;
            }

            // Tutorial defence gets no music. Attack and test-attack modes get one music prefab,
            // the player's own planet gets another, and other modes get none.
            if (!manager.IsPlanetTutorialDefence())
            {
                if (manager.IsPlanetAttack() || manager.IsPlanetTestAttack())
                {
                    m_BackgroundMusic = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.PABackgroundMusic);
                }
                else if (manager.IsOnMyPlanet())
                {
                    m_BackgroundMusic = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.BackgroundMusic);
                }
            }
        }

        AudioListener.volume = PlayerPrefsHelper.SoundVolume;
    }

    public static void ChangeSoundsVolume()
    {
        // Toggles the sound fully off or on. A volume of 0.8 becomes 0, and 0 or 0.3 becomes 1;
        // the listener and the saved preference are written together.
        AudioListener.volume = PlayerPrefsHelper.SoundVolume = (AudioListener.volume > 0.5f) ? 0 : 1;
    }

    public static bool IsSoundOn()
    {
        // Reads the saved preference, not the live listener volume, with the same 0.5 threshold
        // the toggle uses.
        return PlayerPrefsHelper.SoundVolume > 0.5f;
    }
}
