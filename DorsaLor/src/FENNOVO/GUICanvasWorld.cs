/*
 * Keeps world-space overlays on a camera-attached canvas: life bars for game objects, construction
 * countdown bars for buildings, and fly-out damage, heal and block labels. Awake creates both
 * collections, reparents the canvas under the camera and subscribes handlers to GUIEventManager,
 * so bars and timers are created and removed by those events, not by polling. isUpdateAllowed is
 * true only after Start has run and Switch(true) has set visibility. Each LateUpdateObject ticks
 * every life bar and moves every timer above its building, while timer text is refreshed about
 * once a second. Switch(false) deactivates the canvas and releases every bar and timer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace FENNOVO
{
	public class GUICanvasWorld : MonoBehaviour, IUpdateble{

		private Dictionary<BuildingBase, TimerBar> m_Timers=null;
		private List<LifeBarController> m_LifeBarControllers=null;
		/// <summary>
		/// Static, so the timer prefab is shared by all instances; each Awake loads it again.
		/// </summary>
		private static GameObject m_PrfTimer=null;

		private RectTransform m_RTransform;

		/// <summary>
		/// Seconds left until the next timer-text refresh; starting at 0 makes the first LateUpdate
		/// refresh at once.
		/// </summary>
		private float m_BldTimerUpd=0;
		private int m_BldTimerListTime=0;
		/// <summary>
		/// One struct enumerator is kept in a field and reset with GetEnumerator before each pass
		/// over m_Timers.
		/// </summary>
		private Dictionary<BuildingBase, TimerBar>.Enumerator m_TimeIter;
		private BaseObject m_CurrObj;
		private GameMobBase m_Mob=null;
		/// <summary>
		/// Stays false until Switch(true), which keeps isUpdateAllowed false.
		/// </summary>
		private bool m_Visible=false;
		private const float DamageShowCooldown=0.1f;
        /// <summary>
        /// Realtime of the last label shown on the local player; CreateLabel drops labels that come
        /// within DamageShowCooldown of it.
        /// </summary>
        private float m_LastTimeDamageOnMyPlayer;
        private bool m_Started=false;

		

		#region INIT

		private void Awake(){
			m_RTransform=transform as RectTransform;

			
			m_LifeBarControllers = new List<LifeBarController> ();
			m_Timers = new Dictionary<BuildingBase, TimerBar> ();

			// Reparents only when a camera exists; otherwise the canvas stays where it is.
			AttachToCamera ();

			GUIEventManager.m_OnObjectDestroyClbck+=DestroyInfo;
			GUIEventManager.AddLabelCreateListener (CreateLabel);
			GUIEventManager.m_OnLabelBlock+=CreateBlockLabel;
			GUIEventManager.m_OnConstructTimerSwitchClbck+=SwitchTimer;
			GUIEventManager.m_OnTimerDestroyListener+=DestroyTimer;
			GUIEventManager.SubscribeForHPBars (CreateObjectInfo);



			// CreateTimer instantiates this prefab, so it must load before any construct-timer
			// event needs a new bar.
			m_PrfTimer=PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.Timer) as GameObject; 

		}
	    private void Start()
	    {
	        m_Started = true;
        }

	    public bool isInitialized()
	    {
	        return m_Started;
	    }

	    public bool isUpdateAllowed()
	    {
	        return isInitialized() && m_Visible;
	    }

	    public void UpdateObject(float time)
	    {
	        
	    }

	    public void LateUpdateObject(float time)
	    {
		UpdateLifeBars (time);
		UpdateTimers (time);

	    }

	 #endregion

		

		#region UPDATE 

		void UpdateLifeBars(float time){
			for (int i = 0; i < m_LifeBarControllers.Count; i++) {
				if (m_LifeBarControllers [i] != null) {
					m_LifeBarControllers [i].UpdateObject (time);

				}
			}
		}
		void UpdateTimers(float time){
			// Counts down by frame time and refreshes when below zero. At 0.016 s per frame, a
			// reset to 1 refreshes again after about 63 frames.
			m_BldTimerUpd -= time;
			if(m_BldTimerUpd<0){ // THIS IS FOR SMALL CONSUMPTIONS -----------------------------------
				
				m_TimeIter=m_Timers.GetEnumerator();
				while( m_TimeIter.MoveNext() ){
					if(m_TimeIter.Current.Key!=null){
						if(m_TimeIter.Current.Value!=null){
							// Remaining construction time is cut to whole seconds before
							// formatting, so 12.7 becomes 12.
							m_TimeIter.Current.Value.SetTimer(SunnyFunctions.ConvertTimeToShortForm((int)m_TimeIter.Current.Key.m_ConstructionTimeLeft));
						}
					}
				}
				
				m_BldTimerUpd=1;
			}
		//ALWAYS
			m_TimeIter=m_Timers.GetEnumerator();
			while( m_TimeIter.MoveNext() ){
				if(m_TimeIter.Current.Key!=null){
					if(m_TimeIter.Current.Value!=null){
						// Runs every frame so each bar follows its building, offset along the
						// building's up axis by GetTimerHeight.
						m_TimeIter.Current.Value.m_RTransform.position= m_TimeIter.Current.Key.GetPosition() + m_TimeIter.Current.Key.m_Transform.up * m_TimeIter.Current.Key.GetTimerHeight () ;


					}
				}
			}
		}
		#endregion
		#region INFO


		/// <summary>
		/// Reuses the bar already bound to obj or takes a new one, then hands it the data and sets
		/// whether it is hidden.
		/// </summary>
		void CreateObjectInfo(BaseObject obj, bool namenLevel, bool bar)
		{
			if (obj == null)
				return;
			// CHECK IS THERE ANY ALREADY CREATED INFO CONTROLLER
			LifeBarController cont = GetLifeBarController (obj);
			if (cont == null) {//Create
				
				// IF NOT FOUND, TAKE NEW
				var info = LifeBarController.GetLifeBarController(obj);
				info.m_Transform.position = m_RTransform.position;
				info.m_Transform.rotation=m_RTransform.rotation;
				// Position and rotation are copied from the canvas before parenting with
				// worldPositionStays false, and local rotation and scale are then reset to
				// identity.
				info.m_Transform.SetParent (transform, false);
				info.m_Transform.localRotation=Quaternion.identity;
				info.m_Transform.localScale=Vector3.one;
				cont= info.m_Component;

				m_LifeBarControllers.Add (cont);

			}
			if (cont != null) {
				cont.GiveData (obj, namenLevel, bar);
				GameMobBase mob = obj as GameMobBase;
				// A mob whose m_Visible is false is hidden no matter what IsVisible returns.
				if (mob != null) {
					if (mob.m_Visible == false) {
						cont.Hide (true);
						return;
					}
				}
				cont.Hide (!obj.IsVisible());
			}
		}
		public void CreateLabel(BaseObject obj, float value, bool heal=false)
		{
			if (obj == null)
				return;
			
			// Only labels on the local player are throttled; labels on other objects always show.
			if (obj == GameManager.GetGameManager ().m_MyPlayer) {
				if ((UnnyNet.m_LastRealtime - m_LastTimeDamageOnMyPlayer) > DamageShowCooldown) {
	                m_LastTimeDamageOnMyPlayer = UnnyNet.m_LastRealtime;
                } else {
	                return;
                }
			}
                
			// Добавляем текст
			Vector3 d_position = obj.GetPosition()+obj.m_Transform.up*obj.GetBarHeight();
			// The value is rounded to an int before it is drawn.
			GetDamageFlyOutNumbersInfo (ElementBase.RoundFloat(value), d_position, heal);

		}
		public static void GetDamageFlyOutNumbersInfo(int value,Vector3 pos, bool heal){
			var numbers = PrefabBufferAdvanced.GetInstantiatedPrefabInfo<GeneratedNumber>(PrefabArenaStuff.GeneratedNumber);

			var number=numbers.m_Component;
			number.SetNumber(value, heal);
			var posV=(Vector2)CameraTracker.m_Camera.WorldToViewportPoint(pos);
			// Viewport coordinates are clamped to 0..1, so a label for an off-screen object starts
			// at the screen edge; x 1.3 becomes 1.
			posV.x=Mathf.Clamp01(posV.x);
			posV.y=Mathf.Clamp01(posV.y);
			number.AnimateFromTheScreen(posV, heal);

		}



		public void CreateBlockLabel(BaseObject obj)
		{
			if (obj == null)
				return;
			// Добавляем надпись блок

			Vector3 d_position = obj.GetPosition()+obj.m_Transform.up*obj.GetBarHeight();
			DamageFlyOutNumbersInfo.GetTextFlyOutInfo(m_RTransform,"BLOCK", d_position);
		}

		#endregion
		#region GUICanvas

		private void CreateTimer(BuildingBase building)
		{
			GameObject newObj = UnityEngine.Object.Instantiate(m_PrfTimer);
			if (newObj != null)
			{
				var trec = newObj.transform;
				trec.SetParent(transform, false);
				trec.localRotation=Quaternion.identity;
				TimerBar comp = newObj.GetComponent<TimerBar>();
				// Dictionary.Add throws on a duplicate key; SwitchTimer checks ContainsKey before
				// calling CreateTimer.
				m_Timers.Add(building, comp);
				// The first text is raw whole seconds, not the short form, until the next refresh
				// pass in UpdateTimers.
				comp.SetTimer((int)building.m_ConstructionTimeLeft);
			}
		}
		/// <summary>
		/// Creates only when show is requested and no timer exists, and destroys only when hide is
		/// requested and one exists; the other two cases do nothing.
		/// </summary>
		private void SwitchTimer(BuildingBase building, bool showTimer)
		{
			if (m_Timers.ContainsKey(building))
			{
				if (!showTimer)
					DestroyTimer(building);
			}
			else if (showTimer) CreateTimer(building);
		}

		private void AttachToCamera(){
			if (CameraTracker.m_Camera != null){
				transform.SetParent(CameraTracker.m_CameraTrm,false);
			}
		}

		public void Switch(bool on){
			gameObject.SetActive (on);
			m_Visible = on;
			if (!on) {
				ClearAll ();
			}
		}

		#endregion

		#region CLEANUP
		public void DestroyTimer(BuildingBase building)
		{
			// The null check comes first because Dictionary throws on a null key.
			if (building != null && m_Timers.ContainsKey(building))
			{
				TimerBar tm = m_Timers[building];
				if (tm != null)
				{
					Destroy(tm.gameObject);
				}
				// The entry is removed even if the bar's object was already gone.
				m_Timers.Remove(building);
			}
		}
		public void DestroyInfo(BaseObject obj)
		{
			LifeBarController cont = GetLifeBarController (obj);
			if (cont == null) {
				return;
			}
			// Removed from the list before going back to the buffer, so UpdateLifeBars no longer
			// ticks it.
			m_LifeBarControllers.Remove (cont);


			cont.ClearForBuffer ();
			// Bars are returned to PrefabsBuffer for reuse, not destroyed; timers are destroyed
			// outright.
			PrefabsBuffer.LetPrefabGo (cont.gameObject, null, false);
		}
		/// <summary>
		/// Linear search over all bars, matching by bound object.
		/// </summary>
		private LifeBarController GetLifeBarController(BaseObject obj){
			if (obj == null || m_LifeBarControllers==null) {
				return null;
			}

			foreach (LifeBarController comp in m_LifeBarControllers) {
				if (comp == null)
					continue;
				if (comp.BaseObject == null)
					continue;
				if (comp.BaseObject == obj) {
					return comp;
				}
			}
			return null;
		}

		/// <summary>
		/// Empties both collections, pooling the life bars and destroying the timer objects.
		/// </summary>
		private void ClearAll(){
			foreach (LifeBarController comp in m_LifeBarControllers) {
				if (comp != null) {
					comp.ClearForBuffer ();
					PrefabsBuffer.LetPrefabGo (comp.gameObject, null, false);
				}
			}
			m_LifeBarControllers.Clear ();

			m_TimeIter=m_Timers.GetEnumerator();
			while(m_TimeIter.MoveNext()){
				if(m_TimeIter.Current.Key!=null){
					Destroy (m_TimeIter.Current.Value.gameObject);
				}
			}
			m_Timers.Clear ();
		}
		#endregion


	}
}
