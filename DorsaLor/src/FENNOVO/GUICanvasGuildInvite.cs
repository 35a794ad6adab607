/*
 * Guild invites page that only sets its window type.
 */
namespace FENNOVO
{
	public class GUICanvasGuildInvite : GUICanvasPage
	{
		protected override void Awake()
		{
			m_WType = WindowType.GuildInvites;
			base.Awake();
		}

		public override void UpdateContent()
		{
			base.UpdateContent();
		}
	}
}
