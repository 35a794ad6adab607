using UnityEngine;

#if !DISABLESTEAMWORKS
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour {

	public const uint APP_ID = 0;

	public const uint STARTER_PACK_DLC_ID = 0;
}
#endif
