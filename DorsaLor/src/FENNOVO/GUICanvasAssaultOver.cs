/*
 * Shows the end-of-assault screen. Enabling the canvas shows the background and starts a coroutine
 * that waits for the end of the frame, spawns a victory or defeat title plus a label prefab for
 * the current language, and waits the title animation's show delay. It then marks the title as up,
 * places both objects in front of the camera and opens the window animation. Once the title is up,
 * escape or a background tap stops coroutines and moves on to the loot step through virtual hooks.
 * Exit removes both title objects with their animation, closes the canvas and runs GoHome.
 */
namespace FENNOVO {

	using UnityEngine;

	/// <summary>
	/// GUI canvas assault over.
	/// </summary>
	public class GUICanvasAssaultOver : GUICanvasFloat {
		public GameObject m_GrLoot;
		public UnityEngine.UI.Image m_BackgroundImage;

		private const float c_TitleTime = 5f;
		protected const float c_HideTime = 1.5f;
		/// <summary>
		/// Set only after the show delay; until then OnBackground ignores taps and escape falls
		/// through to the m_WaitForInput check.
		/// </summary>
		protected bool m_IsTitle;

		protected bool m_isVictory = true;
		/// <summary>
		/// While true and no title is up, escape is swallowed instead of reaching the base handler.
		/// </summary>
		protected bool m_WaitForInput = true;

		protected GameObject m_Title;
		protected GameObject m_TitleLabel;

		public override void Localize() {
		}

		protected override void OnEnable() {
			base.OnEnable();

			// Reset on every enable so a re-shown canvas waits for a new title before accepting
			// taps.
			m_IsTitle = false;
			m_BackgroundImage.enabled = true;

			StartCoroutine(WaitAndShowTitle());
		}

		protected virtual System.Collections.IEnumerator WaitAndShowTitle() {
			yield return new WaitForEndOfFrame();
			var remAnim = ShowAnimation();
			// The delay comes from the spawned title's animation component, so timing follows the
			// prefab.
			yield return new WaitForSeconds(remAnim.m_ShowDelay);
			m_IsTitle = true;
		
			PutTitleToPosition();
			m_GUIAnimation.Init(GUIAnimation.AnimationType.Open);
		}

		protected virtual AutoRemovableAnimation ShowAnimation() {
			string prefabName = null;
			if (m_isVictory) {
				prefabName = StringBuffer.GetStringFromEnum(PrefabPlayerClient.Victory);
				// Label name is the enum string, "_", then the short language code, so each
				// language has its own label prefab.
				prefabName = StringBuffer.GetConcatString(prefabName, "_", DorsaLor.Scripts.PlayerPrefsHelper.GetLanguageShort());
				m_Title = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Victory, true);
				m_TitleLabel = PrefabManager.GetClientOnlyPrefab(prefabName);
			} else {
				prefabName = StringBuffer.GetStringFromEnum(PrefabPlayerClient.Defeat);
				prefabName = StringBuffer.GetConcatString(prefabName, "_", DorsaLor.Scripts.PlayerPrefsHelper.GetLanguageShort());
				m_Title = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Defeat, true);
				m_TitleLabel = PrefabManager.GetClientOnlyPrefab(prefabName);
			}
			// Only the title object supplies the animation whose show delay the coroutine waits
			// on.
			return m_Title.GetComponent<AutoRemovableAnimation>();
		}

		protected virtual void PutTitleToPosition() {
			GUI3DWorld.PutGameObjectInFrontOfTheCamera(m_Title, new Vector2(0.48f, 0.25f), 0.19f, false);
			m_Title.transform.localEulerAngles = new Vector3(10, -168, c_HideTime);
			GUI3DWorld.PutGameObjectInFrontOfTheCamera(m_TitleLabel, new Vector2(0.48f, 0.25f), 0.19f, false);
			m_TitleLabel.transform.localEulerAngles = new Vector3(10, -168, c_HideTime);
		}

		protected virtual void HideTitle() {
			ShowLoot();
		}

		protected virtual void ShowLoot() {
		
		}

		protected virtual System.Collections.IEnumerator WaitAndShowHome(float time, bool open) {
			yield return null;
		}

		public override void OnBtnEscape() {
			// With the title up, escape acts like a background tap and skips the base handling.
			if (m_IsTitle) {
				OnBackground();
				return;
			}
			if (m_WaitForInput) {
				return;
			}
			base.OnBtnEscape();
		}

		protected override void OnBtnExit() {
			GUIManager.m_Instance.ButtonClick(
				delegate(bool allow) {
					if(!allow) {
						return;
					}
					if(m_Title != null) {
						var remAnim = m_Title.GetComponentInChildren<AutoRemovableAnimation>();
						remAnim.RemoveWithAnimation();
						m_Title = null;
					}
					if(m_TitleLabel != null) {
						var remAnim = m_TitleLabel.GetComponentInChildren<AutoRemovableAnimation>();
						remAnim.RemoveWithAnimation();
						m_TitleLabel = null;
					}
					Close(true);
					// Started on the GUI manager rather than on this canvas, which has just been
					// closed.
					GUIManager.m_Instance.StartCoroutine(GoHome());
				}, true);
		}

		protected virtual System.Collections.IEnumerator GoHome() {
			yield return null;
		}

		public virtual void SetRaiting(int raiting) {

		}

		protected override void OnBackground() {
			if (m_IsTitle == false) {
				return;
			}

			// Stops WaitAndShowTitle and any subclass coroutine before the loot step begins.
			StopAllCoroutines();
			HideTitle();
		}
	}
}
