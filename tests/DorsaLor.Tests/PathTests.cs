/*
 * The test builds a flat AI mesh from a 20 by 20 box collider, cuts a wall into the grid's
 * adjacency bits and runs A* across it. It checks that the path goes around through the wall's
 * gap, that smoothing keeps both end points, and that a target inside the wall gives no path.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PathTests
{
	[Fact]
	public void FlatAiMeshFindsAPathAroundAWallAndNoneIntoIt()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		manager.m_Transform = scene.transform;
		manager.m_PhysicsManager = scene.AddComponent<PhysicsManager>();
		manager.m_PhysicsManager.m_PhysicsType = PhysicsManager.PhysicsType.Flat;
		scene.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
		manager.InitAI();
		Point[,] deck = manager.m_AIMesh.m_deck;
		// The 20-unit box yields a 13 by 13 deck, indexed [y, x].
		Assert.Equal(13, deck.GetLength(0));

		// A wall along column 5 with a gap in the top row: its cells and every move into them are shut, as a stored map has it.
		for (int y = 0; y < 13; y++)
			for (int x = 0; x < 13; x++)
				for (int dx = -1; dx <= 1; dx++)
					for (int dy = -1; dy <= 1; dy++)
						if (x == 5 && y < 12 || x + dx == 5 && y + dy >= 0 && y + dy < 12)
							deck[y, x].adjacency &= (byte)~AIMesh.DispToState(dx, dy);

		// Start is x 1 and goal is x 10 in row 1. Column 5 is closed for rows 0 to 11, so any
		// route must pass the open cell at row 12.
		List<Point> path = AStar.FindPath(deck[1, 1].worldPos, deck[1, 10].worldPos, manager.m_AIMesh);
		List<Vector3> walk = AStar.SmoothPath(path, 1);
		Assert.Equal(deck[1, 1].worldPos, walk[0]);
		Assert.Equal(deck[1, 10].worldPos, walk[walk.Count - 1]);
		// The raw path, not the smoothed one, must contain the gap cell (5, 12).
		Assert.Contains(path, p => p.pos.x == 5 && p.pos.y == 12);
		// deck[3, 5] lies inside the wall, and every move into it is cleared, so FindPath returns
		// null.
		Assert.Null(AStar.FindPath(deck[1, 1].worldPos, deck[3, 5].worldPos, manager.m_AIMesh));
	}
}
