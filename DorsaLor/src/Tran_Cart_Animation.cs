/*
 * Shows a progress ring on a cart for this client once the local player exists, and keeps it in
 * step with the flag's capture progress, team colours and lock state. The ring is hidden while the
 * cart is locked and reset to empty and neutral when this component is disabled.
 */
using System.Collections;
using UnityEngine;

public class Tran_Cart_Animation : NewTerritoryPointAnimation {
    public Renderer m_CircleRenderer;
    private CartProgressAnimation m_CartProgress;
    private GameObject m_Circle;
    private bool m_Locked;

    IEnumerator WaitForPlayerToMakeACircle()
    {
		// Polls at the end of each frame until both the game manager and the local player exist.
		while (GameManager.GetGameManager() == null || GameManager.GetGameManager().m_MyPlayer == null)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        GamePlayer player = GameManager.GetGameManager().m_MyPlayer;
        // The ring is kept across enables; only the first run fetches one.
        if (m_Circle == null)
            m_Circle = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.CartProgress);
        TransformFollower fol = m_Circle.GetComponent<TransformFollower>();
        fol.transform.localPosition = m_Transform.localPosition;
        fol.SetParent(m_Transform, false);
        m_CartProgress = m_Circle.GetComponent<CartProgressAnimation>();
        m_CartProgress.transform.LookAt(m_Transform.localPosition + player.GetFaceForwardVector(), player.m_Transform.up);
        // Applies any lock change that arrived before the ring existed.
        m_Circle.SetActive(!m_Locked);
    }

    public void LockStatusChanged(bool locked)
    {
        m_Locked = locked;
        
        // Until the coroutine finishes, only the lock flag is stored.
        if(m_CartProgress != null)
        {
            m_Circle.SetActive(!m_Locked);
        }
    }

	void OnEnable()
	{
		m_CartProgress = null;
		StartCoroutine(WaitForPlayerToMakeACircle());
	}


    protected override void OnDisable()
    {
        base.OnDisable();
        if(m_CartProgress!=null)
        {
            m_CartProgress.ChangeProgress(0f, 0);
			//Also need to change the color !
			m_CartProgress.ChangeColorForTeam(FENNOVO.GUIColors.NEUTRAL,FENNOVO.GUIColors.NEUTRAL);
			m_Circle.SetActive(false);
		}
    }

    protected override void ProgressWasChanged() {
		base.ProgressWasChanged();
		if (m_CartProgress != null)
		{
			// Progress is a 0 to 1 fraction; the second value is 1 if the capturing team is the
			// local player's, -1 for the other team and 0 if uncaptured.
			m_CartProgress.ChangeProgress(m_Flag.m_Progress / m_Flag.c_MaxCapturedValue,m_Flag.isCaptured() ? (m_Flag.m_CurrentTeam == GameManager.GetGameManager().m_MyPlayer.mobTag? 1 : -1 ) : 0);
		}
	}

	protected override void ChangeCapturedBaseColor(Color color)
	{
		base.ChangeCapturedBaseColor(color);
		if (m_CartProgress != null)
		{
			m_CartProgress.ChangeColorForTeam(color, GetOpositeTeamColor());
		}
	}


}
