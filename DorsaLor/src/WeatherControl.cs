/*
 * Attaches the weather effect that matches the game manager's weather type to a player, one unit
 * above the player's position. Rain, snowfall and snowstorm each have their own client-only
 * prefab, and any other type adds nothing.
 */
using UnityEngine;
public class WeatherControl {
	
	public static void ApplyWeatherForPlayer(GamePlayer player){
		GameObject effeectPrefab = null;
		switch (player.m_MyGameManager.m_WeatherType) {
		case GameManager.WeatherType.Rain:
			effeectPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Rain, true);
			break;
		case GameManager.WeatherType.SnowFall:
			effeectPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.SnowFall, true);
			break;
		case GameManager.WeatherType.SnowStorm:
			effeectPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.SnowStorm, true);
			break;
		}
		
		if (effeectPrefab != null) {
			Vector3 position = player.m_Transform.position;
			position.y += 1.0f;
			
			GameObject wObj = effeectPrefab;
			wObj.transform.parent = player.m_Transform;
			wObj.transform.position = position;
		}
	}

}
