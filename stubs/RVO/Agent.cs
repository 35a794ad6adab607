// Stand-in for the RVO2 library's Agent (collision avoidance); the game only declares a field of it
// (BehTreeMob), and the library's source is not in the tree beyond RVO/Line.cs.
namespace RVO
{
	public class Agent
	{
	}
}
