using UnityEngine;

//Самый простой тип зданий - ратуша, магазин.
public class BuildingStore : BuildingBase 
{
}
