/// <summary>
/// Called when the camera has moved (GamePlayer and InputControllerBuildings listeners).
/// </summary>
public delegate void CameraMove();
