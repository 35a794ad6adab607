/*
 * Drives the placement preview for a building item. Init creates a building in Construction state
 * at the player's position, and a coroutine keeps moving and turning it to follow the player.
 * ApproveConstruction either builds at once or sends a request whose reply comes back through
 * ActivateItemRequestCallback. Every path ends in CancelConstruction, which removes the preview
 * and destroys this object. The static instance is set in Awake and cleared in OnDestroy, so only
 * one helper can exist at a time.
 */
using System.Collections;
using UnityEngine;
using FENNOVO;


public class ItemNewBuildingHelper : MonoBehaviour
{
    /// <summary>
    /// ItemNew_Building reads this field to refuse a second placement while one is in progress.
    /// </summary>
    public static ItemNewBuildingHelper m_Instance = null;
    
    private GamePlayer m_Player;
    private int m_SlotNumber;
    private BuildingBase m_Building;
    private bool m_ReplyWasReceived = false;

    // Use this for initialization
    void Awake()
    {
        m_Instance = this;
    }

    private void OnDestroy()
    {
        m_Instance = null;
    }

    public BuildingBase Building
    {
        get { return m_Building; }
        private set { m_Building = value; }
    }

    public void Init(GamePlayer player, int slotNumber, ItemNew_Building item)
    {
        m_Player = player;
        m_SlotNumber = slotNumber;
        // get the manager, create building, set state
        BuildingManager manager = player.m_MyGameManager.m_BuildingManager;
        m_Building = manager.ConstructBuildingForArena(item.m_BuildingType, item.m_Level, player.GetLocalPosition(), player);
        m_Building.SelectThisBuilding(BaseObject.BuildingState.Construction);
        // Clears the manager's selection right after SelectThisBuilding, so the preview stays in
        // Construction state without becoming the manager's selected building.
        manager.m_SelectedBuilding = null;
        GUIEventManager.OnInventItemHelperAdd(this);
        StartCoroutine(UpdatePosition());
    }

    private IEnumerator UpdatePosition()
    {
        // Repeats until the object is destroyed, snapping the preview to the player's position and
        // to a rotation taken from the player's facing every 0.3 seconds.
        for (;;)
        {
            m_Building.MoveToPosition(m_Player.GetLocalPosition(), false);
            byte rotation = m_Player.m_MyGameManager.m_BuildingManager.GetRotation(m_Building.m_BuildPosition.m_Key, m_Player.m_Transform.forward);
            m_Building.RotateBuilding(rotation);
            yield return new WaitForSeconds(0.3f);
        }
    }     
    
    public void ActivateItemRequestCallback(BaseRequest request)
    {
        // Guards against handling a reply twice. The preview is torn down before the result is
        // applied, and on success the slot, cell key and rotation are read back from the request
        // itself.
        if (!m_ReplyWasReceived)
        {
            m_ReplyWasReceived = true;

            CancelConstruction();

	        if (request.m_Status == RequestStatus.Success)
	        {
				m_Player.ActivateSlotItem(request.m_Request["slot"].AsInt, request.m_Request["x"].AsInt, (byte)request.m_Request["r"].AsInt);
	        }
        }
    }

    public void ApproveConstruction()
    {
        // When the position is rejected, the preview stays up and a localized WrongPosition
        // message is shown instead.
        if (m_Building.IsPossitionAppropriate())
        {
            if (m_Building.m_MyGameManager.IsResponsibleForDecisions())
            {
                InstanceErrors err = m_Player.ActivateSlotItem(m_SlotNumber, m_Building.m_BuildPosition.m_Key,
                    m_Building.m_BuildPosition.m_Rotation);
                CancelConstruction();
            }
            else
            {
                // In this branch the preview stays until the reply reaches
                // ActivateItemRequestCallback.
                m_Player.m_MyGameManager.m_RequestManager.ActivateItemRequest(m_SlotNumber, m_Building.m_BuildPosition.m_Key, m_Building.m_BuildPosition.m_Rotation, ActivateItemRequestCallback);
            }
        }
        else
        {
            GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(InstanceErrors.WrongPosition), GUICanvasMessage.Kind.Normal);
        }
    }

    public void CancelConstruction()
    {
        GUIEventManager.OnInventItemHelperRemove();
        m_Building.DenyConstruction();
        // Destroying the object runs OnDestroy, which clears m_Instance so a new placement can
        // start.
        Destroy(gameObject);
    }
}
