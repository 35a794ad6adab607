/*
 * Shows in a number circle how many more buildings of one type are allowed at level lvl2 than at
 * level lvl1.
 */
namespace FENNOVO
{
    public class BuildingsCountCircleInfo : NumberCircleAbstractInfo
    {
        int m_Lvl1;
        int m_Lvl2;
        BuildingType m_Type;

        protected override void UpdateInfo()
        {
            int result = 0;
            Number = result;

            BuildingsInfo.BuildingsRequirements buildingsInfo = BuildingsInfo.GetBuildingsRequirements(m_Lvl1);
            int amount1 = buildingsInfo.m_AmmountOfBuildingsAvailable[(int)m_Type].m_MaxAmmount;

            buildingsInfo = BuildingsInfo.GetBuildingsRequirements(m_Lvl2);
            int amount2 = buildingsInfo.m_AmmountOfBuildingsAvailable[(int)m_Type].m_MaxAmmount;

            // If lvl1 allows 2 and lvl2 allows 3, the circle shows 1; the result is zero or
            // negative when lvl2 allows no more.
            Number = amount2 - amount1;
        }

        public void UpdateInfo(BuildingType type, int lvl1, int lvl2)
        {
            m_Lvl1 = lvl1;
            m_Lvl2 = lvl2;
            m_Type = type;
            UpdateInfo();
        }
    }
}
