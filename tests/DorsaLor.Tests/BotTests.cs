/*
 * Tests bot support code through public calls: Dijkstras.FindPath on a hand-built hex graph,
 * BotMessageManager team queues, and UntouchableItem expiry. FindPath keeps results between calls
 * under a map name, so the second path test searches under its own name.
 */
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Strategy;
using UnityEngine;
using Xunit;

public class BotTests
{
	[Fact]
	public void BotPathPrefersFullyWalkableHexesSkipsUnwalkableOnesAndIsRecomputedOnlyInBattleRoyale()
	{
		// 1 reaches 3 through 2 (open) or 4 (partly walkable, dearer); 6 is shut, so 7 behind it is out of reach.
		Dictionary<int, HexGraphPoint> hexes = new Dictionary<int, HexGraphPoint>();
		foreach (int key in new[] { 1, 2, 3, 4, 6, 7 })
			hexes[key] = new HexGraphPoint(new OriginalHexGraphPoint(key, Vector3.zero, 1f, 1f, key != 6, key != 4));
		hexes[1].ReInitRelations(new List<IGraphPoint> { hexes[2], hexes[4], hexes[6] });
		hexes[2].ReInitRelations(new List<IGraphPoint> { hexes[1], hexes[3] });
		hexes[4].ReInitRelations(new List<IGraphPoint> { hexes[1], hexes[3] });
		hexes[6].ReInitRelations(new List<IGraphPoint> { hexes[1], hexes[7] });

		// The path runs finish first and leaves out the start.
		Assert.Equal(new[] { 3, 2 }, Dijkstras.FindPath("Arena", hexes, 1, 3));
		Assert.Null(Dijkstras.FindPath("Arena", hexes, 1, 7));
		// An unreachable finish gives null, but a start equal to the finish gives an empty path.
		Assert.Empty(Dijkstras.FindPath("Arena", hexes, 1, 1));

		// With the open way gone, an arena keeps the path it found; the battle royale looks again.
		Assert.Equal(new[] { 3, 2 }, Dijkstras.FindPath("Planet_BattleRoyale", hexes, 1, 3));
		hexes[1].RemoveReleation(2);
		Assert.Equal(new[] { 3, 2 }, Dijkstras.FindPath("Arena", hexes, 1, 3));
		Assert.Equal(new[] { 3, 4 }, Dijkstras.FindPath("Planet_BattleRoyale", hexes, 1, 3));
	}

	[Fact]
	public void BotPathsForDifferentPairsAreCachedApartOnALargeGraph()
	{
		// Start 2 to finish 0 and start 1 to finish 256 would share a key packed as start * 256 + finish.
		Dictionary<int, HexGraphPoint> hexes = new Dictionary<int, HexGraphPoint>();
		foreach (int key in new[] { 0, 1, 2, 256 })
			hexes[key] = new HexGraphPoint(new OriginalHexGraphPoint(key, Vector3.zero, 1f, 1f, true, true));
		hexes[2].ReInitRelations(new List<IGraphPoint> { hexes[0] });
		hexes[1].ReInitRelations(new List<IGraphPoint> { hexes[256] });

		// Packed that way, 2 * 256 + 0 and 1 * 256 + 256 both give 512; a shared entry would make
		// the second call return 0.
		Assert.Equal(new[] { 0 }, Dijkstras.FindPath("WideArena", hexes, 2, 0));
		Assert.Equal(new[] { 256 }, Dijkstras.FindPath("WideArena", hexes, 1, 256));
	}

	[Fact]
	public void ABotMessageReachesTheSendersTeammatesOnly()
	{
		BotMessageManager messages = new BotMessageManager();
		GameObject scene = new GameObject("GameManager");
		// Under Unity's rules, a component added to an inactive object does not run Awake.
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		GamePlayer[] bots = new GamePlayer[3];
		for (int i = 0; i < 3; i++)
		{
			bots[i] = new GameObject("Bot" + i).AddComponent<GamePlayer>();
			bots[i].m_MyGameManager = manager;
			bots[i].m_CharacterId = "c" + i;
			bots[i].mobTag = i < 2 ? BaseObject.MobTag.Team1 : BaseObject.MobTag.Team2;
			messages.AddPlayer(bots[i]);
		}

		messages.SendMessage(BaseObject.MobTag.Team1, new BotMessage(BotMessage.MessageType.CapturingHouse, "c0"));

		// The sender c0 gets no copy of its own message, and Team2's c2 gets none either.
		Assert.False(messages.GetQueueInfo((int)BaseObject.MobTag.Team1, "c0").HasMessages());
		Assert.Equal(BotMessage.MessageType.CapturingHouse, messages.GetQueueInfo((int)BaseObject.MobTag.Team1, "c1").GetMessages()[0].GetMessageType());
		Assert.False(messages.GetQueueInfo((int)BaseObject.MobTag.Team2, "c2").HasMessages());
		messages.RemovePlayer(bots[1]);
		// After removal the lookup gives null, not an empty queue.
		Assert.Null(messages.GetQueueInfo((int)BaseObject.MobTag.Team1, "c1"));
	}

	[Fact]
	public void AnItemABotMustNotTouchIsFreeAgainAfterItsKindsTimeOrNever()
	{
		UntouchableItem lowerStacks = new UntouchableItem(null, UntouchableItem.UntouchabilityType.TeammateWithLowerStacks, 100);
		UntouchableItem taking = new UntouchableItem(null, UntouchableItem.UntouchabilityType.TeammateTaking, 100);
		UntouchableItem forever = new UntouchableItem(null, UntouchableItem.UntouchabilityType.Forever, 100);

		// All three were made at 100; the lower-stacks kind is free from 105 and the taking kind
		// from 108, with the end time itself counting as expired.
		Assert.False(lowerStacks.IsExpired(104));
		Assert.True(lowerStacks.IsExpired(105));
		Assert.False(taking.IsExpired(107));
		Assert.True(taking.IsExpired(108));
		Assert.False(forever.IsExpired(100000));
	}
}
