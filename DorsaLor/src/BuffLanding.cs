/*
 * Landing phase built on immunity, with no icon. While active the target is stunned, silenced and
 * invisible every frame, its real game object is kept inactive, and its info bar is hidden once
 * the target is initialized. For the local player it pauses the tutorial and starts the fly
 * tutorial on add, then resumes on removal, which also reactivates the game object.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffLanding : BuffImmune
{
    private bool m_BarHidden;

    public BuffLanding(float duration)
        : base(duration)
    {
        m_ShowIcon = false;
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);

        m_Target.m_RealGameObject.SetActive(true);
        if (GetGameManager().m_MyPlayer == m_Target)
        {
            GetGameManager().m_TutorialPaused = false;
            FENNOVO.GUIManager.m_Instance.StopTutorial();
        }
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        m_Target.StunObject();
        m_Target.SilenceObject();
        m_Target.MakeInvisible();

        // Deactivated again each frame, so anything that turns the object on during landing is
        // undone.
        if (m_Target.m_RealGameObject.activeSelf)
            m_Target.m_RealGameObject.SetActive(false);

        // The target may not be initialized yet when attached, so the bar is hidden on the first
        // update where it is; m_BarHidden stops this repeating.
        if (!m_BarHidden && m_Target.m_Initialized)
        {
            HideBar();
        }
    }

    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);

        m_Target.m_RealGameObject.SetActive(false);
        if (GetGameManager().m_MyPlayer == m_Target)
        {
            GetGameManager().m_TutorialPaused = true;
            FENNOVO.GUIManager.m_Instance.StartBattleRoyalFlyTutorial();
        }
    }

    private void HideBar()
    {
        m_Target.HideInfo();
        m_BarHidden = true;
    }

    protected override void AttachAnimation()
    {
        if (m_Target.m_Initialized)
            HideBar();
    }

    protected override void DetachAnimation()
    {
        // The info is shown again only if the mob is visible at detach time.
        if ((m_Target as GameMobBase).m_Visible)
        {
            m_Target.HideInfo(false);
        }
    }
}
