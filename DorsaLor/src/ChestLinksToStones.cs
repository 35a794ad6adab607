/*
 * Shows a chest prefab with stone models sitting in its slot transforms (m_AllStones). The static
 * DropChest methods get a chest instance from PrefabManager, either at a screen position and size
 * or with default placement, and then fill it. DropStones turns the chest to a fixed display angle
 * and fills the slots in order with one "ChestStoneN" prefab per stone for each drop category. If
 * there are more stones than slots, it scales the counts down first. ReleaseChest returns the
 * stones and then the chest to the pool.
 */
using UnityEngine;

public class ChestLinksToStones: MonoBehaviour {

	public	Transform[]			m_AllStones;
	private GameObject[]		m_AttachedStones;
	private	Transform			m_Transform;
	
	private static Quaternion   m_ChestDropingStones = Quaternion.Euler(12,-152,6);  // Поворот для отображения камней из него

	/// <summary>
	/// Only DropChest3D raises this event, passing the first three drop counts.
	/// </summary>
	public static System.Action<int,int,int>  OnDropChest;  // Будет предоставлять наборы выпавших камней

	//=====================================================================
	public static ChestLinksToStones DropChest(PrefabManager.ChestType chestNumber, int[] drop) {

		GameObject chestGo = PrefabManager.GetInstantiatedChest(chestNumber, new Vector2(0.5f,0.35f), 0.8f);
		if(chestGo == null) return null;

		ChestLinksToStones chest = chestGo.GetComponent<ChestLinksToStones>();
		chest.DropStones(drop);

		return chest;
	}

	//=====================================================================
	public static ChestLinksToStones DropChest3D(PrefabManager.ChestType chestNumber, int[] drop) {

		GameObject chestGo = PrefabManager.GetInstantiatedChest(chestNumber);
		if(chestGo == null) return null;

		ChestLinksToStones chest = chestGo.GetComponent<ChestLinksToStones>();

		// The event reads drop[0] to drop[2], so the drop array needs at least three entries.
		if(OnDropChest != null && drop != null) OnDropChest(drop[0], drop[1], drop[2]);

		chest.DropStones(drop);

		return chest;
	}

	//=====================================================================
	public static ChestLinksToStones DropChest(PrefabManager.ChestType type, int[] drop, Vector2 screenPos, float size, bool rotate = false) {
		return DropChest(StringBuffer.GetStringFromEnum(type), drop, screenPos, size, rotate);
	}

	//=====================================================================
	public static ChestLinksToStones DropChest(string chestName, int[] drop, Vector2 screenPos, float size, bool rotate = false) {

		GameObject chestGo = PrefabManager.GetInstantiatedChest(chestName, screenPos, size);
		if(chestGo == null) return null;

		ChestLinksToStones chest = chestGo.GetComponent<ChestLinksToStones>();

		// Without drop data the chest is only turned to the display angle when rotate is set.
		if(drop != null)   chest.DropStones(drop);
		else if(rotate)    chest.RotateForStones();

		return chest;
	}

	//=====================================================================
	void Awake() {
		m_Transform    = transform;
	}

	//=====================================================================
	public void DropStones(int[] drop) {

		RotateForStones();

		if(drop == null) return;

		int fullCount = 0;
		for(int i = 0; i < drop.Length; i++) fullCount += drop[i];

		if(fullCount == 0) return;

		if(m_AllStones.Length < fullCount) {// Из-за округления диапазонов или охонота
			int count = 0;
			for(int i = drop.Length - 1; i > 0; i--) {          // ключ 0 - сахар, поэтому следим за превышением только кода их стало, т.е. выпало сахара - пусть в эту ношность и летит
				// Every category except 0 is scaled to the slot count and index 0 takes whatever
				// is left. For example, 10 slots and drop {5,10,5} (20 in total) give drop[2] =
				// 50/20 = 2 and drop[1] = 100/20 = 5, leaving drop[0] = 10 − 7 = 3.
				drop[i] = (int)(drop[i] * m_AllStones.Length / fullCount + 0.5f);
				count += drop[i];
			}
			drop[0] = m_AllStones.Length - count;
		}

		// The array is sized to the number of slots, not the number of stones, so slots that are
		// not used stay null.
		m_AttachedStones = new GameObject[m_AllStones.Length];

		int sChest = 0;

		for(int i = 0; i < drop.Length; i++) {
			if(drop[i] != 0) {
				// Category i uses the prefab "ChestStone" + (i+1), so category 0 uses ChestStone1.
				string stoneId = StringBuffer.GetConcatString("ChestStone", i + 1);

				for(int j = 0; j < drop[i]; j++) {

					GameObject stone   = PrefabManager.GetClientOnlyPrefab(stoneId);

					m_AttachedStones[sChest] = stone;

					Transform stoneTrm = stone.transform;
					// Slots are filled one after another across all categories; the local
					// transform is then reset so each stone sits exactly on its slot.
					stoneTrm.parent    = m_AllStones[sChest++];
					stoneTrm.localPosition = Vector3.zero;
					stoneTrm.localRotation = Quaternion.identity;
					stoneTrm.localScale    = Vector3.one;
				}
			}
		}
	}
	
	//=====================================================================
	public void ReleaseChest() {
		if(m_AttachedStones != null) {
			for(int i = 0; i < m_AttachedStones.Length; i++) PrefabsBuffer.LetPrefabGo(m_AttachedStones[i]);
			m_AttachedStones = null;
		}
		PrefabsBuffer.LetPrefabGo(gameObject);
	}
	
	//=====================================================================
	void RotateForStones() {

		m_Transform.localRotation = m_ChestDropingStones;
	}
}
