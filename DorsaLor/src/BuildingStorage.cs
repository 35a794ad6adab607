using UnityEngine;

//здания с банком для хранения
public class BuildingStorage : BuildingBase
{
    int     _StorageCapacity;
	public float   m_StorageResources;				//количество ресурсов (ресурсы добытые за последнее время или первоначально заполненные на 50%)

	public int m_StorageCapacity					//максимальная вваитсимость
	{
		get
		{
			// While upgrading past level 1, the capacity of the level below is reported. The bonus
			// is added in both branches.
			if (m_UnderConstruction
				&& m_Level != 1)		//временный фикс непонятного бага. На 1-ом уровне ошибка бросается так как original null
			{
				BuildingsInfo.BuildingInfoStorage original = BuildingsInfo.GetDowngradeInfo(this) as BuildingsInfo.BuildingInfoStorage;
				// If the level below is missing or is not a storage info, this falls back to the
				// stored value.
				if (original != null)
					return original.m_Capacity + GetBonusStorageCapacity();
			}
			return _StorageCapacity + GetBonusStorageCapacity();
		}

		set
		{
			_StorageCapacity = value;
		}
	}
	
	/// <summary>
	/// Subclasses override this to add capacity on top of the level value; the base adds none.
	/// </summary>
	protected virtual int GetBonusStorageCapacity()
	{
		return 0;
	}

	public override void LoadInfoFromServer(SimpleJSONExt.JSONNode json)
    {
		m_StorageResources = json["resources"].AsFloat;
		base.LoadInfoFromServer(json);
	}
}
