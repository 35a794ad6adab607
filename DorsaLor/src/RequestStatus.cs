/// <summary>
/// Values follow line order from New at 0, so an unset status reads New.
/// </summary>
public enum RequestStatus
{
	New,							// Request is created
	WaitingForResponse,				// Request sens and we still wait recieving response.
	ResponseRecieved,				// We recieved Response and process it now
	Success,						// response contains success status
	Failed,						// response contains fail status
}
