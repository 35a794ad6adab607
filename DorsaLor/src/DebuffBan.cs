/*
 * Debuff with no icon that carries a reason. Setting the reason on the local player's debuff shows
 * a warning message, at most once per five seconds.
 */
using UnityEngine;

public class DebuffBan : DebuffBase {
	/// <summary>
	/// The timestamp is static, so the throttle is shared by every instance. After a message at 12
	/// s, a reason set at 15 s shows nothing, while one set at 17 s is shown.
	/// </summary>
	private static float m_LastBanMessageTime = 0;
	
	const float MessagesDelay = 5f;

	private string _Reason;
	public string m_Reason
	{
		get
		{
			return _Reason;
		}
		
		set
		{
			_Reason = value;

			if (m_Target == GetGameManager().m_MyPlayer)
			{
				float time = Time.realtimeSinceStartup;
				
				if (time - m_LastBanMessageTime >= MessagesDelay)
				{
					m_LastBanMessageTime = time;
					
					GUIEventManager.OnMessageShow ("Warning : " + _Reason, FENNOVO.GUICanvasMessage.Kind.Error);
				}
			}
		}
	}
	
	public DebuffBan() {
		
		m_ShowIcon = false;
	}
}
