// Stand-in for the Unity engine's UnityEngine.EventSystems.UIBehaviour (the engine can't be had here):
// the base of the UI components, whose lifecycle messages the UI controls override.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		// Sent by the stand-in RectTransform when its size changes.
		protected virtual void OnRectTransformDimensionsChange()
		{
		}

		// Sent by the stand-in CanvasGroup to the UI components under it when it changes.
		protected virtual void OnCanvasGroupChanged()
		{
		}

		internal void SendRectTransformDimensionsChange()
		{
			OnRectTransformDimensionsChange();
		}

		internal void SendCanvasGroupChanged()
		{
			OnCanvasGroupChanged();
		}
	}
}
