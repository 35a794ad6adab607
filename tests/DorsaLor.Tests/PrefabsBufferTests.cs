/*
 * Checks how the prefab buffer reuses objects. A released object is deactivated and parked under
 * the global buffer; a request without a maker gets nothing; a request with a maker gets the
 * object back with its new parent; an object the buffer never made is destroyed on the next frame.
 */
using UnityEngine;
using Xunit;

public class PrefabsBufferTests
{
	/// <summary>
	/// The maker callback for GetPrefabInfo: it wraps a new object named Row with the list and
	/// parent it is given.
	/// </summary>
	private static PrefabsBuffer.PrefabInfo MakeRow(PrefabsBuffer.ListOfGameObjects list, object parent, GameObject obj)
	{
		PrefabsBuffer.PrefabInfo info = new PrefabsBuffer.PrefabInfo();
		info.Init(list, parent, new GameObject("Row"));
		return info;
	}

	[Fact]
	public void AReleasedObjectIsReusedByItsOwnMakerOnlyAndAForeignOneIsDestroyed()
	{
		if (GameHelper.m_Instance == null)
			new GameObject("Network").AddComponent<GameHelper>().enabled = false;
		PrefabManager.InitFirstPrefabs();
		string group = PrefabManager.GetSkinFromGroup(PrefabGroup.PrefabUnsorted);

		PrefabsBuffer.PrefabInfo row = PrefabsBuffer.GetPrefabInfo(group, "Row", null, "first", MakeRow);
		PrefabsBuffer.LetPrefabGo(row.m_GameObject);
		Assert.False(row.m_GameObject.activeSelf);
		Assert.Same(PrefabsBuffer.GetGlobalBuffer(), row.m_Transform.parent);
		// Another maker (here the plain prefab, which is not loaded) does not get it.
		Assert.Null(PrefabsBuffer.GetPrefabInfo(group, "Row", null, "other", null));

		PrefabsBuffer.PrefabInfo again = PrefabsBuffer.GetPrefabInfo(group, "Row", null, "second", MakeRow);
		Assert.Same(row, again);
		Assert.True(again.m_GameObject.activeSelf);
		Assert.Equal("second", again.m_Parent);
		// Row is in use again, so a third request gets a new entry.
		Assert.NotSame(row, PrefabsBuffer.GetPrefabInfo(group, "Row", null, "third", MakeRow));

		GameObject foreign = new GameObject("Foreign");
		PrefabsBuffer.LetPrefabGo(foreign);
		EngineHost.RunFrame();
		// Unity's overloaded == makes a destroyed object compare equal to null.
		Assert.True(foreign == null);
	}
}
