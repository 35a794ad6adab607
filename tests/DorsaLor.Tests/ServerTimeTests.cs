/*
 * Checks the day refresh and the server clock: the region's refresh hour comes from the admin
 * parameters' timings, or is 15 without them, and the server time runs on from a set login time.
 */
using System;
using System.IO;
using SimpleJSONExt;
using DorsaLor.Scripts;
using Xunit;

public class ServerTimeTests
{
	[Fact]
	public void RefreshDayTurnsAtTheRegionsHourFromTheAdminParametersOrAtFifteen()
	{
		GameHelper helper = new UnityEngine.GameObject("Network").AddComponent<GameHelper>();
		// Disabled so that no frame runs the helper's update while the parameters are read.
		helper.enabled = false;
		helper.m_CheckingUpdates = true;
		JSONClass json = (JSONClass)JSONNode.Parse(File.ReadAllText(HeroGame.DataFile("dictionary/release/adminparams/adminparams_v1.json")));
		CommonParameters.PrepareParameters(json);
		// The shipped list names no default region: another region falls back to 15.
		Assert.Equal(15, CommonParameters.GetTimingsInfo().GetRefreshHour("asia"));
		string region = PlayerPrefsHelper.GetRegionPrefix();
		PlayerPrefsHelper.SetRegionPrefix("us-central");
		Assert.Equal(10, CommonParameters.GetTimingsInfo().GetRefreshHour(PlayerPrefsHelper.GetRegionPrefix()));

		DateTime now = DateTime.UtcNow;
		DateTime next = ServerTime.GetNextDayRefreshDate();
		Assert.Equal(10, next.Hour);
		Assert.InRange((next - now).TotalHours, 0, 24);
		// The refresh day counts whole days since 1970, with each day starting at 10:00 UTC
		// instead of midnight.
		Assert.Equal((int)((now.AddHours(-10) - ServerTime.Jan1St1970).TotalDays), ServerTime.GetCurrentUTCRefreshDay());

		// Without the timings, every region falls back to 15.
		json.Remove("Timings");
		CommonParameters.PrepareParameters(json);
		Assert.Equal(15, ServerTime.GetNextDayRefreshDate().Hour);
		PlayerPrefsHelper.SetRegionPrefix(region);
	}

	[Fact]
	public void ServerClockRunsOnFromTheLoginTimeByTheLocalClock()
	{
		ServerTime.SetLoginTime(1000000, 3);
		Assert.InRange(ServerTime.GetServerTime(), 1000000, 1000001);
		// 1000000 seconds / 86400 ≈ 11.57, so the day is 11.
		Assert.Equal(11, ServerTime.GetCurrentDay());
		Assert.Equal(3, ServerTime.GetServerTimeOffset());
		Assert.InRange(ServerTime.GetTimeJson()["t"].AsLong, 1000000, 1000001);
	}
}
