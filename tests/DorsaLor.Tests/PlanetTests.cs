/*
 * Builds a bare depth-2 planet grid, lets one engine frame set it up, then checks its cells, their
 * links across shared edges, the lookup by position, and that raising a cell blocks it as a
 * mountain.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlanetTests
{
	[Fact]
	public void PlanetGridLinksEveryCellToTheCellsAcrossItsEdgesAndBlocksRaisedCells()
	{
		GameObject planet = new GameObject("Planet");
		planet.AddComponent<MeshFilter>();
		HexGridSphereWithSkirts grid = planet.AddComponent<HexGridSphereWithSkirts>();
		grid.m_Depth = 2;
		EngineHost.RunFrame();

		Assert.True(grid.IsInitialized());
		// The grid has 162 cells. Exactly 12 of them are pentagons, as Euler's formula requires of
		// a sphere tiled by hexagons and pentagons with three cells meeting at each corner.
		Assert.Equal(162, grid.m_TotalCells);
		int pentagons = 0;
		foreach (HexGridSphere.PointInfo cell in grid.GetAllHexes().Values)
		{
			HexGridSphereWithSkirts.PointInfoSkirt hex = (HexGridSphereWithSkirts.PointInfoSkirt)cell;
			if (hex.m_PointsCount == 5)
				pentagons++;
			for (int k = 0; k < hex.m_PointsCount; k++)
			{
				HexGridSphereWithSkirts.PointInfoSkirt next = hex.m_ConnectedHex[k];
				Assert.Contains(hex.m_PointsKeys[k], next.m_PointsKeys);
				// Side k runs from point k to point k+1, wrapping back to point 0 after the last,
				// so both of its ends must be among the neighbour's points.
				Assert.Contains(hex.m_PointsKeys[(k + 1) % hex.m_PointsCount], next.m_PointsKeys);
				Assert.Contains(hex, next.m_ConnectedHex);
			}
			Assert.Same(hex, grid.GetClosestPoint(hex.m_CenterPoint * grid.m_PlanetRadius));
		}
		Assert.Equal(12, pentagons);

		List<int> blocked = new List<int>();
		grid.m_CellBlockStateWasChanged += (key, isBlocked) => { if (isBlocked) blocked.Add(key); };
		HexGridSphereWithSkirts.PointInfoSkirt mountain = (HexGridSphereWithSkirts.PointInfoSkirt)grid.GetHexForKey(grid.GetSortedKeys()[0]);
		grid.ChangeHeightWithAnimation(mountain, 1);
		Assert.Equal(new List<int> { mountain.m_MyKey }, blocked);
		Assert.Equal(HexGridSphere.GridType.Mountain, mountain.m_GridType);
	}
}
