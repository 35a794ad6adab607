/*
 * Drives a placeable building on a hex-sphere grid through placement, construction, upgrade,
 * speed-up, move, death and reskin. Local state changes first, then a server request goes out, and
 * the response callbacks confirm the change or roll it back. A construction countdown runs in
 * UpdateObject or ApplyFixedUpdateOnServer. When it reaches zero, a finish request is sent and the
 * countdown pauses until the reply arrives. The under-construction look swaps each renderer's
 * materials for a shared animated material and caches the originals for later restore. Grid cells
 * are marked or freed only outside the Construction (placement) state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// Base building object. It holds placement state (m_BuildPosition versus the server-known
/// m_TakenPosition), the construction timer, and visuals, and delegates grid bookkeeping and
/// requests to the GameManager's BuildingManager and RequestManager.
/// </summary>
public class BuildingBase : BaseObject
{
	/// <summary>
	/// Signature for listeners told that the under-construction look switched on or off.
	/// </summary>
	public delegate void UnderConstructionChange(BuildingBase building);

	public BuildingType m_BuildingType;

	private const string TINT_COLOR_PARAM = "_TintColor";

	private bool m_Visible = true;

	[NonSerialized]
	public short m_Weight;

	[NonSerialized]
	protected long m_LastUpdateTime;

	/// <summary>
	/// Combined with the building type by GetNameWithSkin to pick the prefab.
	/// </summary>
	protected string m_SKinName = "DefaultSkin";

	/// <summary>
	/// Build effect instance parented under this building while the construction look is on.
	/// </summary>
	private GameObject m_buildEffect;

	/// <summary>
	/// Reused property block that carries the immunity tint colour.
	/// </summary>
	private MaterialPropertyBlock m_ConstructionColor;

	/// <summary>
	/// Originals cached from each renderer before the construction material is applied. Non-null
	/// means the construction material is currently in place; null means the renderers hold their
	/// own materials.
	/// </summary>
	private Material[] m_BuildingMaterial;

	/// <summary>
	/// Child named "Visual" of the first child; hidden while the construction look is active.
	/// </summary>
	private GameObject m_VisualObject;

	public bool m_UnderConstruction;

	[NonSerialized]
	public float m_ConstructionTimeLeft;

	/// <summary>
	/// True while a construction-finished request is pending; it stops the countdown and prevents
	/// duplicate requests.
	/// </summary>
	protected bool m_WaitingForServerResponce;

	/// <summary>
	/// Crystal price of the last speed-up, kept for the analytics event sent when the speed-up
	/// succeeds.
	/// </summary>
	protected int m_LastCrystalsForSpeedUp;

	public long GetLastUpdateTime()
	{
		return m_LastUpdateTime;
	}

	public void SetLastUpdateTime(long time)
	{
		m_LastUpdateTime = time;
	}

	/// <summary>
	/// While the construction material is applied, returns the cached originals rather than what
	/// the renderers show. Otherwise reads each child renderer's shared material. Returns null when
	/// there are no renderers.
	/// </summary>
	public Material[] GetRealMaterials()
	{
		if (m_BuildingMaterial != null)
		{
			return m_BuildingMaterial;
		}
		MeshRenderer[] componentsInChildren = m_Transform.GetComponentsInChildren<MeshRenderer>();
		if (componentsInChildren.Length == 0)
		{
			return null;
		}
		Material[] array = new Material[componentsInChildren.Length];
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			array[i] = componentsInChildren[i].sharedMaterial;
		}
		return array;
	}

	/// <summary>
	/// In one-team layer mode the base tag is not applied at all.
	/// </summary>
	protected override void ApplyMobTag()
	{
		if (!m_MyGameManager.IsOneTeamLayerMode())
		{
			base.ApplyMobTag();
		}
	}

	/// <summary>
	/// Applies the tag-derived layer to both the visual prefab and this object's own hierarchy, so
	/// colliders on either side agree.
	/// </summary>
	public override void ApplyNormalLayer()
	{
		int layerForMobFromTag = CollidersLayerHelper.GetLayerForMobFromTag(mobTag, true, m_MyGameManager.IsOneTeamLayerMode());
		if (m_RealGameObject != null)
		{
			CollidersLayerHelper.SetLayer(m_RealGameObject.transform, layerForMobFromTag, false);
		}
		CollidersLayerHelper.SetLayer(m_Transform, layerForMobFromTag, false);
	}

	public override void ApplyBaseBuildingInfo(BuildingsInfo.BuildingInfoCommon info)
	{
		base.ApplyBaseBuildingInfo(info);
		m_BuildingType = info.m_Type;
		m_ConstructionTimeLeft = info.m_BuildTime;
	}

	/// <summary>
	/// Destruction events are raised only when the fight is not on the local player's own planet.
	/// </summary>
	protected override void SObjectWasKilledByPlayer(GamePlayer player, List<GamePlayer> supList)
	{
		if (!m_MyGameManager.IsOnMyPlanet())
		{
			EventManager.OnPlayerDestroyedBuilding(player.GetPlayerInfo(), this);
		}
	}

	/// <summary>
	/// A dead building was deactivated and its cells freed by KillObject, so both are undone here
	/// before the base restores hit points.
	/// </summary>
	public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
	{
		if (IsDead())
		{
			base.gameObject.SetActive(true);
			MarkCells(m_BuildPosition);
		}
		base.RessurectObject(percentage, animate, synch);
	}

	protected virtual float GetBarHeightForSphere(float r)
	{
		// Bar sits above half the radius scaled by height. For example, r 4 with scale.y 2 gives
		// 4/2*2+1.5 = 5.5.
		return r / 2f * m_Transform.localScale.y + 1.5f;
	}

	protected virtual float GetTimerHeightForSphere(float r)
	{
		// Same as the bar formula but one unit lower offset; r 4, scale.y 2 gives 5.
		return r / 2f * m_Transform.localScale.y + 1f;
	}

	public float GetTimerHeight()
	{
		return GetBarHeight();
	}

	protected virtual void ExplodeBuilding()
	{
		BuildingExplosion.ExplodeBuilding(this, 1.5f, 1f, true);
	}

	protected override void AnimateSelection()
	{
		BuildingSelectionScale buildingSelectionScale = base.gameObject.AddComponent<BuildingSelectionScale>();
		buildingSelectionScale.Init(m_RealGameObject);
	}

	protected virtual void DeactivateBuilding()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// The order matters. The object is deactivated before cells are freed and the explosion
	/// spawned. In peaceful mode the resurrection coroutine runs on the GameManager, because Unity
	/// cannot run coroutines on this now-inactive GameObject.
	/// </summary>
	public override void KillObject(ushort killTime, bool dropItems)
	{
		base.KillObject(killTime, dropItems);
		DeactivateBuilding();
		FreeCells(m_BuildPosition);
		if (dropItems)
		{
			ExplodeBuilding();
		}
		if (m_MyGameManager.IsPeacefulMode())
		{
			m_MyGameManager.StartCoroutine(RessurectObjectOnMyPlanet());
		}
	}

	private event UnderConstructionChange m_OnUnderConstructionClbck;

	public void AddUnderConstructChangeListener(UnderConstructionChange ev)
	{
		m_OnUnderConstructionClbck += ev;
	}

	public void RemoveUnderConstructChangeListener(UnderConstructionChange ev)
	{
		m_OnUnderConstructionClbck -= ev;
	}

	/// <summary>
	/// Raised after the visuals are switched, so listeners see the new look.
	/// </summary>
	private void OnUnderConstructChange()
	{
		if (m_OnUnderConstructionClbck != null)
		{
			m_OnUnderConstructionClbck(this);
		}
	}

	private void ActivateVisualStuff(bool active)
	{
		if (m_VisualObject != null)
		{
			m_VisualObject.SetActive(active);
		}
	}

	/// <summary>
	/// Both the particle effect and the materials follow the same flag.
	/// </summary>
	private void ChangeVisualsBecauseOfConstruction(bool construction)
	{
		ChangeConstructionEffects(construction);
		ChangeConstrctionMaterials(construction);
	}

	/// <summary>
	/// Turning construction off restores the cached materials and also re-shows the "Visual" child
	/// that UpdateVisualStyle hid when construction started. With no renderers, nothing changes.
	/// </summary>
	private void ChangeConstrctionMaterials(bool construction)
	{
		if (m_RealGameObject != null)
		{
			MeshRenderer[] componentsInChildren = m_RealGameObject.GetComponentsInChildren<MeshRenderer>();
			if (componentsInChildren.Length != 0)
			{
				if (construction)
				{
					ActivateConstructionAnimation(componentsInChildren);
					return;
				}
				DeactivateConstructionAnimation(componentsInChildren);
				ActivateVisualStuff(true);
			}
		}
	}

	/// <summary>
	/// Reuses the construction material swap, then tints every renderer through the shared property
	/// block.
	/// </summary>
	public void ShowImmunityEffect(Color color)
	{
		MeshRenderer[] componentsInChildren = m_RealGameObject.GetComponentsInChildren<MeshRenderer>();
		if (m_ConstructionColor == null)
		{
			m_ConstructionColor = new MaterialPropertyBlock();
		}
		this.m_ConstructionColor.SetColor("_TintColor", color);
		ActivateConstructionAnimation(componentsInChildren);
		foreach (MeshRenderer meshRenderer in componentsInChildren)
		{
			meshRenderer.SetPropertyBlock(this.m_ConstructionColor);
		}
	}

	/// <summary>
	/// Restores the original materials and clears the per-renderer tint block.
	/// </summary>
	public void HideImmunityEffect()
	{
		MeshRenderer[] componentsInChildren = m_RealGameObject.GetComponentsInChildren<MeshRenderer>();
		DeactivateConstructionAnimation(componentsInChildren);
		foreach (MeshRenderer meshRenderer in componentsInChildren)
		{
			meshRenderer.SetPropertyBlock(null);
		}
	}

	/// <summary>
	/// Restores materials by index, up to the shorter of the two arrays, and removes the animator
	/// added for each renderer. Clearing the cache lets the next activation capture fresh
	/// originals.
	/// </summary>
	private void DeactivateConstructionAnimation(MeshRenderer[] render)
	{
		if (m_BuildingMaterial != null)
		{
			for (var i = 0; i < render.Length && i < m_BuildingMaterial.Length; i++)
			{
				render[i].sharedMaterial = m_BuildingMaterial[i];
				UVTextureAnimator component2 = render[i].gameObject.GetComponent<UVTextureAnimator>();
				if (component2 != null)
				{
					global::UnityEngine.Object.Destroy(component2);
				}
			}
			m_BuildingMaterial = null;
		}
	}

	/// <summary>
	/// Originals are captured only when nothing is cached yet, so a second activation does not
	/// overwrite them with the construction material. Assigning .material gives each renderer its
	/// own copy of the shared construction material.
	/// </summary>
	private void ActivateConstructionAnimation(MeshRenderer[] render)
	{
		if (m_BuildingMaterial == null)
		{
			m_BuildingMaterial = new Material[render.Length];
			for (var i = 0; i < render.Length; i++)
			{
				m_BuildingMaterial[i] = render[i].sharedMaterial;
			}
		}
		for (var i = 0; i < render.Length; i++)
		{
			render[i].material = PrefabManager.m_BuildingMaterial;
			render[i].gameObject.AddComponent<UVTextureAnimator>();
		}
	}

	/// <summary>
	/// The effect is created once and sized to the collider's bounds. On switch-off its stoppable
	/// parts are told to stop and the reference is dropped. Calls with an unchanged state do
	/// nothing.
	/// </summary>
	private void ChangeConstructionEffects(bool construction)
	{
		if (construction && m_buildEffect == null)
		{
			m_buildEffect = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.BuildBuildingEffect);
			Transform transform = m_buildEffect.transform;
			transform.parent = m_Transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			DorsaLor.IFitSizeEffect component = m_buildEffect.GetComponent<DorsaLor.IFitSizeEffect>();
			if (component != null && m_Collider != null)
			{
				component.FitRadius(m_Collider.bounds.extents.magnitude);
			}
		}
		else if (!construction && m_buildEffect != null)
		{
			DorsaLor.IStoppableEffect[] componentsInChildren = m_buildEffect.GetComponentsInChildren<DorsaLor.IStoppableEffect>();
			foreach (DorsaLor.IStoppableEffect item in componentsInChildren)
			{
				item.Stop();
			}
			m_buildEffect = null;
		}
	}

	/// <summary>
	/// Callers capture m_UnderConstruction before a BuildingManager call and pass that value as
	/// old, with the intended state as value. Nothing happens unless the two differ. Starting
	/// construction hides the "Visual" child first, then effects, the GUI timer (own planet only)
	/// and listeners follow.
	/// </summary>
	private void UpdateVisualStyle(bool old, bool value)
	{
		if (old != value)
		{
			if (value)
			{
				ActivateVisualStuff(false);
			}
			ChangeVisualsBecauseOfConstruction(value);
			if (m_MyGameManager.IsOnMyPlanet())
			{
				GUIEventManager.OnConstructTimerSwitch(this, value);
			}
			OnUnderConstructChange();
		}
	}

	protected virtual void DestroyTimer()
	{
		GUIEventManager.OnTimerDestroy(this);
	}

	/// <summary>
	/// Registers this building with the attack tracker and routes its damage and kill events there.
	/// </summary>
	protected virtual void PrepareBuildingForAttack()
	{
		m_MyGameManager.m_BuildingManager.m_AttackInfo.AddBuilding(this);
		AddDamageHandlerListener(new EventHitPointsHandler(m_MyGameManager.m_BuildingManager.m_AttackInfo.BuildingWasDamaged));
		m_MobWasKilled += new EventKill(m_MyGameManager.m_BuildingManager.m_AttackInfo.BuildingWasDestroyed);
	}

	/// <summary>
	/// Cells are marked only after base initialisation succeeds, and attack hooks are added only in
	/// planet-attack mode.
	/// </summary>
	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}
		MarkCells(m_BuildPosition);
		if (m_MyGameManager.IsPlanetAttack())
		{
			PrepareBuildingForAttack();
		}
		return true;
	}

	private void FindVisualObject()
	{
		// Looks only under the first child, which is where the building prefab is parented.
		Transform transform = m_Transform.GetChild(0).Find("Visual");
		if (transform != null)
		{
			m_VisualObject = transform.gameObject;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		FindVisualObject();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Guards against a building destroyed before a GameManager was assigned.
		if (!(m_MyGameManager == null))
		{
			if (m_MyGameManager.IsOnMyPlanet())
			{
				FreeCells(m_BuildPosition);
			}
			if (m_MyGameManager.IsOnMyPlanet())
			{
				DestroyTimer();
			}
		}
	}

	private float GetPositiveValue(float value)
	{
		if (Mathf.Abs(value) > 0.1f)
		{
			return Mathf.Sign(value);
		}
		return 1f;
	}

	/// <summary>
	/// Rolls back a failed or refused placement. The timer is switched off, the builder released
	/// and the object destroyed. The mask at the old taken position is removed unless that key is 0
	/// or the cell is a road. The selection is cleared.
	/// </summary>
	private void CancelBuilding()
	{
		if (m_MyGameManager.IsOnMyPlanet())
		{
			GUIEventManager.OnConstructTimerSwitch(this, false);
		}
		m_MyGameManager.m_BuildingManager.FreeBuilderFromBuilding(this);
		DestroyBuilding();
		if (m_TakenPosition.m_Key != 0 && !m_MyGameManager.m_BuildingManager.IsCellRoad(m_TakenPosition.m_Key))
		{
			m_MyGameManager.m_BuildingManager.RemoveMaskFromPosition(m_TakenPosition);
		}
		m_MyGameManager.m_BuildingManager.m_SelectedBuilding = null;
	}

	/// <summary>
	/// Toggles every direct child, not just the "Visual" object. Repeated calls with the same value
	/// are skipped.
	/// </summary>
	public void SetVisible(bool visible)
	{
		if (m_Visible == visible)
		{
			return;
		}
		m_Visible = visible;
		foreach (Transform item in base.transform)
		{
			item.gameObject.SetActive(m_Visible);
		}
	}

	/// <summary>
	/// ClearVisualEffects destroys the build effect and nulls it first, so the following switch-off
	/// only restores materials and does not try to stop the already destroyed effect.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		ClearVisualEffects();
		if (m_UnderConstruction)
		{
			ChangeVisualsBecauseOfConstruction(false);
		}
	}

	private void ClearVisualEffects()
	{
		if (m_buildEffect != null)
		{
			global::UnityEngine.Object.Destroy(m_buildEffect);
			m_buildEffect = null;
		}
	}

	/// <summary>
	/// A failed construction request undoes the local placement through CancelBuilding.
	/// </summary>
	private void ConstructBuildingResponse(BaseRequest request)
	{
		if (request.m_Status == RequestStatus.Success)
		{
			if (m_MyGameManager.m_LandLord != null)
			{
				SendInfoToAnalytics();
			}
		}
		else
		{
			CancelBuilding();
		}
	}

	/// <summary>
	/// Acts only in the Construction (placement) state. An invalid spot plays the deny sound and
	/// returns, leaving the helpers visible. Otherwise the grid reservation, the request and the
	/// local countdown start together. The state moves to Selected before MarkCells, because
	/// MarkCells is a no-op in the Construction state.
	/// </summary>
	public void ConfirmConstruction()
	{
		if (m_BuildingState == BuildingState.Construction)
		{
			bool flag = false;
			if (IsPossitionAppropriate())
			{
				// Any nonzero result from the manager is treated as a refusal.
				if (m_MyGameManager.m_BuildingManager.TryToBuildObject(this) != 0)
				{
					CancelBuilding();
					return;
				}
				flag = true;
				m_MyGameManager.m_BuildingManager.PutMaskForBuilding(this);
				if (m_TakenPosition.m_Key != 0 && m_BuildPosition != m_TakenPosition && !m_MyGameManager.m_BuildingManager.IsCellRoad(m_TakenPosition.m_Key))
				{
					m_MyGameManager.m_BuildingManager.RemoveMaskFromPosition(m_TakenPosition);
				}
			}
			else
			{
				PlanetAmbientSounds.PlayDenySound();
				return;
			}
			m_MyGameManager.m_RequestManager.ConstructBuilding(m_MyGameManager.GetPlayerInfo().CurChar, m_BuildingType, m_BuildPosition, m_InstanceId, ConstructBuildingResponse);
			m_LastUpdateTime = ServerTime.GetServerTime();
			SetBuildingState(BuildingState.Selected);
			// Captured before ConstructionStarted so UpdateVisualStyle can compare the previous
			// flag with the new state.
			bool underConstruction = m_UnderConstruction;
			m_MyGameManager.m_BuildingManager.ConstructionStarted(this, ServerTime.GetServerTime());
			UpdateVisualStyle(underConstruction, true);
			if (flag)
			{
				MarkCells(m_BuildPosition);
			}
		}
		m_MyGameManager.m_BuildingManager.HideAllHelpers();
	}

	/// <summary>
	/// Cancels only a building still being placed, and always hides the placement helpers.
	/// </summary>
	public void DenyConstruction()
	{
		if (m_BuildingState == BuildingState.Construction)
		{
			CancelBuilding();
		}
		HexHelperMain.m_Instance.gameObject.SetActive(false);
		m_MyGameManager.m_BuildingManager.HideAllHelpers();
	}

	/// <summary>
	/// Setting the current state again is ignored. Any other building still selected is first put
	/// back to Normal, so at most one stays selected. Selected and Construction go through
	/// SelectThisBuilding.
	/// </summary>
	public override void SetBuildingState(BuildingState state)
	{
		if (state == m_BuildingState)
		{
			return;
		}
		if (m_MyGameManager.m_BuildingManager.m_SelectedBuilding != null && m_MyGameManager.m_BuildingManager.m_SelectedBuilding != this)
		{
			m_MyGameManager.m_BuildingManager.m_SelectedBuilding.SetBuildingState(BuildingState.Normal);
		}
		GUIBuilding.m_Instance.SetConstructionMode(GUIBuilding.BuildingMode.Normal);
		switch (state)
		{
			case BuildingState.Normal:
				m_BuildingState = state;
				DeselectThisBuilding();
				break;
			case BuildingState.Selected:
				SelectThisBuilding(state);
				m_MyGameManager.m_BuildingManager.SavePositionAsGood();
				PlanetAmbientSounds.PlayBuildingSelection(m_BuildingType);
				break;
			case BuildingState.Construction:
				SelectThisBuilding(state);
				if (IsPossitionAppropriate(m_BuildPosition))
				{
					m_MyGameManager.m_BuildingManager.SavePositionAsGood();
				}
				else
				{
					// A zero vector is stored as the last good position when the placement spot is
					// invalid.
					m_MyGameManager.m_BuildingManager.m_LastGoodBuildingPosition = Vector3.zero;
				}
				break;
		}
	}

	protected virtual void ShowHelper()
	{
	}

	/// <summary>
	/// Colliders are disabled while selected; DeselectThisBuilding re-enables them.
	/// </summary>
	public override void SelectThisBuilding(BuildingState state)
	{
		base.SelectThisBuilding(state);
		ShowHelper();
		ChangeColliderState(false);
	}

	public bool WasMovedFromTheOriginalPoint()
	{
		return !m_BuildPosition.IsTheSamePosition(m_TakenPosition);
	}

	/// <summary>
	/// Settles a moved building when it is deselected. An invalid spot snaps back to the last good
	/// position if the cell changed. If the cell is the original one but the position still
	/// differs, the move is reported. A valid new spot swaps the masks and cells, then reports the
	/// move unless still placing or unchanged since selection.
	/// </summary>
	protected virtual void DeselectThisBuilding()
	{
		if (CanBeMoved())
		{
			if (!IsPossitionAppropriate())
			{
				if (WasMovedFromTheOriginalPoint())
				{
					ReturnToLastGoodPosition(m_MyGameManager.m_BuildingManager.m_LastGoodBuildingPosition);
				}
				else if (m_BuildPosition != m_TakenPosition)
				{
					m_MyGameManager.m_RequestManager.MoveBuilding(this, BuildingMoveResponse);
				}
			}
			else
			{
				if (m_BuildPosition != m_TakenPosition)
				{
					m_MyGameManager.m_BuildingManager.PutMaskForBuilding(this);
					if (m_TakenPosition.m_Key != 0 && !m_MyGameManager.m_BuildingManager.IsCellRoad(m_TakenPosition.m_Key))
					{
						m_MyGameManager.m_BuildingManager.RemoveMaskFromPosition(m_TakenPosition);
					}
					FreeOldCellsAndMarkNew();
				}
				if (m_BuildingState != BuildingState.Construction && m_BuildPosition != m_MyGameManager.m_BuildingManager.m_SelectedPosition)
				{
					m_MyGameManager.m_RequestManager.MoveBuilding(this, BuildingMoveResponse);
				}
			}
			m_MyGameManager.m_BuildingManager.HideAllHelpers();
			HexHelperMain.m_Instance.gameObject.SetActive(false);
		}
		m_MyGameManager.m_BuildingManager.m_SelectedBuilding = null;
		ChangeColliderState(true);
	}

	public override void SetBuildPosition(BuildingPosition pos)
	{
		m_BuildPosition = pos;
		ApplyOrientation();
	}

	/// <summary>
	/// A building loaded mid-construction gets its look forced on (old false, new true) and a
	/// builder attached. The countdown then catches up on the time elapsed since m_LastUpdateTime.
	/// </summary>
	public virtual void LoadInfoFromServer(JSONNode json)
	{
		if (m_UnderConstruction)
		{
			UpdateVisualStyle(false, true);
			m_MyGameManager.m_BuildingManager.ApplyBuilderForBuilding(this);
		}
		ApplyFixedUpdateOnServer();
	}

	protected virtual void ApplyRotation()
	{
		m_BuildPosition.ApplyRotation();
		m_Transform.localRotation = m_BuildPosition.m_LocalRotation;
	}

	public override void ApplyOrientation()
	{
		SetLocalPosition(m_BuildPosition.m_Position);
		ApplyRotation();
	}

	public override bool IsPossitionAppropriate()
	{
		return IsPossitionAppropriate(m_BuildPosition);
	}

	/// <summary>
	/// Pentagon cells are those whose hex info has exactly 5 points; any other cell is rejected
	/// before the free check.
	/// </summary>
	protected bool IsPossitionAppropriateAndPentagon(BuildingPosition pos)
	{
		HexGridSphere.PointInfo hexForKey = m_MyGameManager.m_BuildingManager.m_HexGrid.GetHexForKey(pos.m_Key);
		if (hexForKey.m_PointsCount != 5)
		{
			return false;
		}
		return m_MyGameManager.m_BuildingManager.IsCellFreeToBuild(pos.m_Key);
	}

	/// <summary>
	/// On grids with skirt info, every connected neighbour must also be free. If the hex is not a
	/// skirt point, only the centre cell is checked.
	/// </summary>
	protected bool IsPossitionAppropriateAndPentagonAndAround(BuildingPosition pos)
	{
		if (IsPossitionAppropriateAndPentagon(pos))
		{
			BuildingManager buildingManager = m_MyGameManager.m_BuildingManager;
			HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt = buildingManager.m_HexGrid.GetHexForKey(pos.m_Key) as HexGridSphereWithSkirts.PointInfoSkirt;
			if (pointInfoSkirt != null)
			{
				for (int i = 0; i < pointInfoSkirt.m_ConnectedHex.Length; i++)
				{
					if (!buildingManager.IsCellFreeToBuild(pointInfoSkirt.m_ConnectedHex[i].m_MyKey))
					{
						return false;
					}
				}
			}
			return true;
		}
		return false;
	}

	public override bool IsPossitionAppropriate(BuildingPosition pos)
	{
		return m_MyGameManager.m_BuildingManager.IsCellFreeToBuild(pos.m_Key);
	}

	public static bool IsPossitionAppropriateForConstruction(int key, BuildingManager bManager)
	{
		return bManager.IsCellFreeToBuild(key);
	}

	/// <summary>
	/// A building still being placed owns no cells, so freeing and marking are skipped in the
	/// Construction state.
	/// </summary>
	public override void FreeCells(BuildingPosition pos)
	{
		if (m_BuildingState != BuildingState.Construction)
		{
			m_MyGameManager.m_BuildingManager.RemoveFlagFromCells(pos.m_Key, BuildingManager.c_CellBuilding);
			m_MyGameManager.m_BuildingManager.ClearBuildingLocation(pos.m_Key, this);
		}
	}

	public override void MarkCells(BuildingPosition pos)
	{
		if (m_BuildingState != BuildingState.Construction)
		{
			m_MyGameManager.m_BuildingManager.AddFlagToCells(pos.m_Key, BuildingManager.c_CellBuilding);
			m_MyGameManager.m_BuildingManager.SetBuildingLocation(pos.m_Key, this);
		}
	}

	/// <summary>
	/// Neighbour flags are not touched in battle royale or while placing.
	/// </summary>
	protected void FreeCellsAround(BuildingPosition pos, ushort flagAround)
	{
		if (!m_MyGameManager.m_ArenaManager.IsBattleRoyale() && m_BuildingState != BuildingState.Construction)
		{
			m_MyGameManager.m_BuildingManager.RemoveFlagToNeighbors(pos.m_Key, flagAround);
		}
	}

	protected void MarkCellsAround(BuildingPosition pos, ushort flagAround)
	{
		if (!m_MyGameManager.m_ArenaManager.IsBattleRoyale() && m_BuildingState != BuildingState.Construction)
		{
			m_MyGameManager.m_BuildingManager.AddFlagToNeighbors(pos.m_Key, flagAround);
		}
	}

	protected virtual void FixedUpdate2(float deltaTime)
	{
	}

	/// <summary>
	/// Success or an "already_constructed" reply both finish the building. A "timeleft" reply
	/// resets the countdown and reapplies parameters. The pending flag is cleared in every case so
	/// the next tick can count down or ask again.
	/// </summary>
	private void ConstructionFinishedCallback(BaseRequest request)
	{
		if (request.m_Status == RequestStatus.Success)
		{
			ConstructionFinished(false);
		}
		else if (request.m_Responce.ContainsKey("timeleft"))
		{
			m_ConstructionTimeLeft = request.m_Responce["timeleft"].AsFloat;
			BuildingsInfo.ApplyParametersForBuilding(this);
		}
		else if (request.m_Responce.ContainsKey("already_constructed"))
		{
			ConstructionFinished(false);
		}
		m_WaitingForServerResponce = false;
	}

	/// <summary>
	/// Frees the builder and updates the state, visuals, info and events. It then places a
	/// completion effect half a unit above the building along its up axis.
	/// </summary>
	protected virtual void ConstructionFinished(bool updateDB)
	{
		m_MyGameManager.m_BuildingManager.FreeBuilderFromBuilding(this);
		bool underConstruction = m_UnderConstruction;
		m_MyGameManager.m_BuildingManager.ConstructionFinished(this);
		UpdateVisualStyle(underConstruction, false);
		m_MyGameManager.m_BuildingManager.UpdateBuildingsInfo();
		m_MyGameManager.m_EventManager.OnPlayerConstructedBuilding(this);
		GameObject clientOnlyPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.BuildingComplete);
		Transform transform = clientOnlyPrefab.transform;
		transform.localPosition = GetLocalPosition() + m_Transform.up * 0.5f;
		transform.localRotation = m_Transform.localRotation;
		if (m_MyGameManager.m_LandLord != null)
		{
			AnalyticsEvents.BuildingComplete(m_BuildingType, m_Level, m_MyGameManager.m_LandLord.Magic);
		}
		PlanetAmbientSounds.PlaySpeedUpConstruction();
	}

	/// <summary>
	/// Catches up the countdown by the full server-time gap since the last tick and moves the
	/// timestamp forward.
	/// </summary>
	public void ApplyFixedUpdateOnServer()
	{
		long serverTime = ServerTime.GetServerTime();
		long deltaTime = serverTime - m_LastUpdateTime;
		m_LastUpdateTime = serverTime;
		UpdateConstructionLogicOnly(deltaTime);
	}

	/// <summary>
	/// Parameters are applied locally before the finish request goes out after the delay.
	/// </summary>
	protected virtual IEnumerator SendDelayedRequest(float time)
	{
		yield return new WaitForSeconds(time);
		BuildingsInfo.ApplyParametersForBuilding(this, m_Level);
		m_MyGameManager.m_RequestManager.ConstructionFinished(m_InstanceId, ConstructionFinishedCallback);
	}

	/// <summary>
	/// The countdown runs only on the own planet and while no finish request is pending. Once it
	/// reaches zero, the overshoot is handed on to FixedUpdate2. For example, 2 left and a delta of
	/// 5 gives -3, so FixedUpdate2(3) runs while the request is sent after 0.3. A building not
	/// under construction passes every delta straight to FixedUpdate2.
	/// </summary>
	private void UpdateConstructionLogicOnly(float deltaTime)
	{
		if (m_UnderConstruction)
		{
			if (m_MyGameManager.IsOnMyPlanet() && !m_WaitingForServerResponce)
			{
				m_ConstructionTimeLeft -= deltaTime;
				if (m_ConstructionTimeLeft <= 0f)
				{
					m_WaitingForServerResponce = true;
					StartCoroutine(SendDelayedRequest(0.3f));
					FixedUpdate2(0f - m_ConstructionTimeLeft);
				}
			}
		}
		else
		{
			FixedUpdate2(deltaTime);
		}
	}

	/// <summary>
	/// Sealed so subclasses extend ticking through FixedUpdate2. Nothing runs while the building is
	/// being placed.
	/// </summary>
	public sealed override void UpdateObject(float deltaTime)
	{
		if (m_BuildingState != BuildingState.Construction)
		{
			base.UpdateObject(deltaTime);
			if (base.enabled)
			{
				UpdateConstructionLogicOnly(deltaTime);
			}
		}
	}

	protected void FinishSpeedUpBuilding()
	{
		AnalyticsEvents.SpeedUp(m_BuildingType, m_Level, m_MyGameManager.m_BuildingManager.m_MainHouse.m_Level, m_LastCrystalsForSpeedUp, m_MyGameManager.m_LandLord.Crystals);
		ConstructionFinished(false);
	}

	public override void CreateInfoAboveTheObject(bool namenLevel, bool bar)
	{
	}

	/// <summary>
	/// A failure keeps the construction running with the server's remaining time when one is given.
	/// Either way, the crystal balance is synced from the server if the reply carries it.
	/// </summary>
	protected void SpeedUpBuildingResponse(BaseRequest request)
	{
		if (request.m_Status == RequestStatus.Success)
		{
			FinishSpeedUpBuilding();
		}
		else
		{
			if (request.m_Responce.ContainsKey("timeleft"))
			{
				m_ConstructionTimeLeft = request.m_Responce["timeleft"].AsFloat;
			}
			BuildingsInfo.ApplyParametersForBuilding(this);
		}
		if (request.m_Responce.ContainsKey("Crystals"))
		{
			m_MyGameManager.m_LandLord.Crystals = request.m_Responce["Crystals"].AsInt;
		}
	}

	public override string GetName()
	{
		return LocalizationManager.GetBuildingLocalization(m_BuildingType);
	}

	/// <summary>
	/// The price uses the remaining time truncated to an int, so 12.7 is priced as 12. Crystals are
	/// taken locally before the request; an error code is returned without sending anything.
	/// </summary>
	public InstanceErrors SpeedUpBuilding()
	{
		if (!m_UnderConstruction)
		{
			return InstanceErrors.BuildingIsNotUnderConstruction;
		}
		int priceForTime = CommonParameters.GetPriceForTime((int)m_ConstructionTimeLeft, m_MyGameManager.m_LandLord);
		InstanceErrors instanceErrors = m_MyGameManager.TryToTakeCrystals(priceForTime);
		if (instanceErrors != InstanceErrors.NoError)
		{
			return instanceErrors;
		}
		m_LastCrystalsForSpeedUp = priceForTime;
		BuildingsInfo.ApplyParametersForBuilding(this, m_Level);
		m_MyGameManager.m_RequestManager.SpeedUpBuilding(m_InstanceId, SpeedUpBuildingResponse);
		return InstanceErrors.NoError;
	}

	/// <summary>
	/// Releases the current prefab and parents the level-specific one in its place. The collider,
	/// "Visual" child and layers are then refreshed from the new object.
	/// </summary>
	protected virtual void UpdateBuildingVisualByLevel()
	{
		GameObject buildingPrefab = BuildingsInfo.GetBuildingPrefab(m_BuildingType, m_Level, m_MyGameManager.m_BuildingManager);
		PrefabsBuffer.LetPrefabGo(m_RealGameObject, null);
		m_RealGameObject = buildingPrefab;
		m_Collider = m_RealGameObject.GetComponent<Collider>();
		if (buildingPrefab != null)
		{
			Transform transform = buildingPrefab.transform;
			transform.parent = m_Transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			FindVisualObject();
			ApplyNormalLayer();
		}
	}

	/// <summary>
	/// UpgradeBuilding increments m_Level when the upgrade starts, so during construction the level
	/// still in effect is one lower. For example, a level 3 building upgrading shows m_Level 4 and
	/// returns 3.
	/// </summary>
	public int GetWorkingLevel()
	{
		if (!m_UnderConstruction)
		{
			return m_Level;
		}
		return m_Level - 1;
	}

	/// <summary>
	/// Undoes UpgradeBuilding. The level is decremented, the builder freed, the construction look
	/// removed and the previous level's prefab restored.
	/// </summary>
	private void RejectUpgrade()
	{
		m_Level--;
		m_MyGameManager.m_BuildingManager.FreeBuilderFromBuilding(this);
		bool underConstruction = m_UnderConstruction;
		m_MyGameManager.m_BuildingManager.ConstructionRejected(this);
		UpdateVisualStyle(underConstruction, false);
		m_MyGameManager.m_BuildingManager.UpdateBuildingsInfo();
		UpdateBuildingVisualByLevel();
	}

	private void SendInfoToAnalytics()
	{
		BuildingsInfo.BuildingInfoCommon infoForLevel = BuildingsInfo.GetInfoForLevel(m_BuildingType, m_Level);
		AnalyticsEvents.BuildingStarted(m_BuildingType, m_Level, infoForLevel.m_Price.m_Type, infoForLevel.m_Price.m_Value, m_MyGameManager.m_LandLord.Magic, m_MyGameManager.m_BuildingManager.m_MainHouse.m_Level);
	}

	private void UpgradeBuildingResponse(BaseRequest request)
	{
		if (request.m_Status == RequestStatus.Success)
		{
			if (m_MyGameManager.m_LandLord != null)
			{
				SendInfoToAnalytics();
			}
		}
		else
		{
			RejectUpgrade();
		}
	}

	/// <summary>
	/// Validates the upgrade, then applies it optimistically: level, timer, timestamp, builder,
	/// prefab and construction look. The request is sent last. A refused reply runs RejectUpgrade.
	/// </summary>
	public InstanceErrors UpgradeBuilding()
	{
		InstanceErrors instanceErrors = CanUpgrade();
		if (instanceErrors != InstanceErrors.NoError)
		{
			return instanceErrors;
		}
		instanceErrors = m_MyGameManager.m_BuildingManager.UpdgradeBuilding(this);
		if (instanceErrors != InstanceErrors.NoError)
		{
			return instanceErrors;
		}

		m_Level++;
		m_ConstructionTimeLeft = BuildingsInfo.GetTimeForConstruction(this);
		m_LastUpdateTime = ServerTime.GetServerTime();
		m_MyGameManager.m_BuildingManager.UpdateBuildingsInfo();
		m_MyGameManager.m_BuildingManager.ApplyBuilderForBuilding(this);
		UpdateBuildingVisualByLevel();
		bool underConstruction = m_UnderConstruction;
		m_MyGameManager.m_BuildingManager.UpgradeStarted(this, m_LastUpdateTime);
		UpdateVisualStyle(underConstruction, true);
		m_MyGameManager.m_RequestManager.UpgradeBuilding(m_MyGameManager.GetPlayerInfo().CurChar, m_InstanceId, UpgradeBuildingResponse);
		return InstanceErrors.NoError;
	}

	public virtual void DestroyBuilding()
	{
		m_MyGameManager.m_BuildingManager.DestroyBuilding(this);
	}

	public virtual bool CanGetNextLeveInfoToUpgrade()
	{
		BuildingsInfo.BuildingInfoCommon infoForLevel = BuildingsInfo.GetInfoForLevel(m_BuildingType, m_Level + 1);
		if (infoForLevel == null)
		{
			return false;
		}
		return BuildingsInfo.IsInfoAvailable(infoForLevel);
	}

	/// <summary>
	/// The next level's info must exist, and the current level must be below the maximum allowed
	/// for this type by the main house level's requirements.
	/// </summary>
	public virtual InstanceErrors CanUpgrade()
	{
		BuildingsInfo.BuildingInfoCommon infoForLevel = BuildingsInfo.GetInfoForLevel(m_BuildingType, m_Level + 1);
		if (infoForLevel == null)
		{
			return InstanceErrors.BuildingInfoNotFound;
		}
		BuildingsInfo.BuildingsRequirements buildingsRequirements = BuildingsInfo.GetBuildingsRequirements(m_MyGameManager.m_BuildingManager.GetMyLevel());
		if (m_Level >= buildingsRequirements.m_AmmountOfBuildingsAvailable[(int)m_BuildingType].m_MaxLevel)
		{
			return InstanceErrors.MaxLevelOfBuildingReached;
		}
		return InstanceErrors.NoError;
	}

	public int GetRequiredMainHouseLvlToBuild()
	{
		return BuildingsInfo.GetRequiredMainHouseLvlToBuild(m_BuildingType, m_MyGameManager.m_BuildingManager.m_CurrentBuildingsCount[(int)m_BuildingType]);
	}

	public int GetRequiredMainHouseLvlToUpgrade()
	{
		return BuildingsInfo.GetRequiredMainHouseLvlToUpgrade(m_BuildingType, m_Level + 1);
	}

	public virtual bool CanRotate()
	{
		return true;
	}

	/// <summary>
	/// Setting the same rotation does nothing. The mask is redrawn only where the building may
	/// stand or is back on its taken position.
	/// </summary>
	public void RotateBuilding(byte rotation)
	{
		if (m_BuildPosition.m_Rotation != rotation)
		{
			m_BuildPosition.m_Rotation = rotation;
			ApplyOrientation();
			if (IsPossitionAppropriate() || m_BuildPosition.IsTheSamePosition(m_TakenPosition))
			{
				m_MyGameManager.m_BuildingManager.PutMaskForBuilding(this);
			}
		}
	}

	public void RotateBuilding()
	{
		// Cycles through the six hex orientations; 5 wraps to 0.
		RotateBuilding((byte)((m_BuildPosition.m_Rotation + 1) % 6));
	}

	public string GetBuildingName()
	{
		return m_BuildingType.ToString();
	}

	/// <summary>
	/// Only the server assigns a network view id; clients just get the manager reference.
	/// </summary>
	public void PrepareBuildingForNetwork(GameManager manager)
	{
		m_MyGameManager = manager;
		if (GameManager.IsServer())
		{
			UnnyNet.AssignNetViewId(this);
		}
	}

	/// <summary>
	/// The enum text joined by an underscore with the skin name, so the default skin yields
	/// "&lt;type&gt;_DefaultSkin".
	/// </summary>
	public static string GetNameWithSkin(BuildingType bType, string skin)
	{
		return StringBuffer.GetStringFromEnum(bType) + "_" + skin;
	}

	protected string GetNameWithSkin()
	{
		return GetNameWithSkin(m_BuildingType, m_SKinName);
	}

	/// <summary>
	/// The new prefab copies the old visual's local transform before the old one is released.
	/// Layers and team colours are then reapplied to it.
	/// </summary>
	public virtual void ChangeSkinInRealtime(string skin)
	{
		m_SKinName = skin;
		GameObject buildingPrefab = PrefabManager.GetBuildingPrefab(GetNameWithSkin());
		Transform transform = buildingPrefab.transform;
		transform.parent = m_Transform;
		transform.localPosition = m_TrsRealGameObject.localPosition;
		transform.localRotation = m_TrsRealGameObject.localRotation;
		transform.localScale = m_TrsRealGameObject.localScale;
		PrefabsBuffer.LetPrefabGo(m_RealGameObject, null);
		m_RealGameObject = buildingPrefab;
		ApplyNormalLayer();
		ChangeColorForWall();
	}

	protected void ChangeColorForWall()
	{
		// Without a local player, friendliness falls back to whether this is a planet building.
		bool flag = m_MyGameManager.m_MyPlayer == null ? m_MyGameManager.IsPlanetBuilding() : m_MyGameManager.IsMyFriend(m_MyGameManager.m_MyPlayer, this);
		TeamColoring componentInChildren = GetComponentInChildren<TeamColoring>();
		if (componentInChildren != null)
		{
			componentInChildren.ColorEverything(flag, GetNameWithSkin());
		}
	}

	public override void Deserialize(JSONNode json)
	{
		base.Deserialize(json);
	}

	public virtual bool IsWalkable()
	{
		return false;
	}

	public override JSONClass GetMyJson(JSONClass totalJson)
	{
		// Path within the full state: planet, then buildings, then this instance id as a string
		// key.
		return totalJson["planet"]["buildings"][m_InstanceId.ToString()].AsObject;
	}

	public override JSONClass GetMyJsonInPlanet()
	{
		return m_MyGameManager.m_BuildingManager.m_PlanetJson["buildings"][m_InstanceId.ToString()].AsObject;
	}
}
