/// <summary>
/// Ids of the client-to-server calls outside GameManager.UnnyMessages (landing control in battle
/// royale). They start after GameManager's own ids so the two sets never share a number.
/// </summary>
public enum MessageId : byte
{
	SendLandingControl = (byte)GameManager.UnnyMessages.Count
}
