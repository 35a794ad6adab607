/*
 * Tests for the game's UI buttons, each built on a bare GameObject and driven by calling its
 * pointer handlers directly. A text button's click callback runs only when no tutorial block and
 * no switch-off holds it. A toggle switched off and on again stays unclickable while the tutorial
 * block is set. A scroll list builds mate buttons from a registered prefab and reuses them on the
 * next show. A dragged button reports crossing its border.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ButtonTests
{
	[Fact]
	public void AClickRunsTheButtonsCallbackExceptWhileBlockedForTheTutorialOrSwitchedOff()
	{
		TextButton button = new GameObject("Btn").AddComponent<TextButton>();
		int clicks = 0;
		button.m_OnBtnClickClbck += b => clicks++;
		// The same left-click event is reused for every click; the counter only grows when the
		// callback runs, so each assert shows whether that click got through.
		PointerEventData click = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

		button.OnPointerClick(click);
		Assert.Equal(1, clicks);

		button.BlockForTutorial(true);
		button.OnPointerClick(click);
		Assert.Equal(1, clicks);

		// Lifting the tutorial block keeps a switched-off button off.
		button.SwitchButton(true);
		button.BlockForTutorial(false);
		button.OnPointerClick(click);
		Assert.Equal(1, clicks);

		// Only once both the block and the switch-off are lifted does a click count again, taking
		// the count from 1 to 2.
		button.SwitchButton(false);
		button.OnPointerClick(click);
		Assert.Equal(2, clicks);
	}

	[Fact]
	public void ASwitchedOffToggleSwitchedOnAgainStaysShutWhileTheTutorialBlocksIt()
	{
		ComplexToggle toggle = new GameObject("Tgl").AddComponent<ComplexToggle>();
		toggle.m_Old = false;
		toggle.GiveData();
		toggle.SwitchElement(true, false);
		// The block comes between the switches, so the final click expects the toggle to stay off.
		toggle.BlockForTutorial(true);
		toggle.SwitchElement(false, false);
		toggle.SwitchElement(true, false);
		toggle.SwitchElement(false, false);

		toggle.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
		Assert.False(toggle.isOn);
	}

	[Fact]
	public void AMateListGivesEachButtonItsMateAndAKeptButtonTheNewOne()
	{
		GameObject prefab = EngineHost.CreatePrefab("BtnMateChat", typeof(RectTransform), typeof(Text), typeof(MateButton));
		prefab.GetComponent<MateButton>().m_MateName = prefab.GetComponent<Text>();
		string path = StringBuffer.GetUnsortedPath(PrefabUnsorted.BtnMateChat);
		// The list loads its mate buttons from this path, so the prefab must be registered before
		// Show is called.
		EngineHost.RegisterResource(path, prefab);
		try
		{
			FENNOVO.PnlScrollList list = new GameObject("List", typeof(RectTransform)).AddComponent<FENNOVO.PnlScrollList>();
			list.m_Content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
			list.m_Header = list.gameObject.AddComponent<Text>();
			FENNOVO.PreArenaCharData slot = new GameObject("Slot").AddComponent<FENNOVO.PreArenaCharData>();
			slot.m_BtnInvite = new GameObject("Invite", typeof(RectTransform)).AddComponent<CommonButton>();
			FENNOVO.Mate ann = new FENNOVO.Mate("p1", "Ann", "g1", DorsaLor.Guild.GuildApi.GuildType.PUBLIC);
			FENNOVO.Mate bob = new FENNOVO.Mate("p2", "Bob", "g1", DorsaLor.Guild.GuildApi.GuildType.PUBLIC);

			list.Show(slot, "Mates", new List<FENNOVO.Mate> { ann, bob }, null);
			MateButton[] buttons = list.m_Content.GetComponentsInChildren<MateButton>();
			Assert.Equal("p1", buttons[0].m_PlayerId);
			Assert.Equal("Bob", buttons[1].m_MateName.text);

			list.Show(slot, "Mates", new List<FENNOVO.Mate> { bob }, null);
			// The earlier array still holds the first button, so this shows the second Show reused
			// it for Bob.
			Assert.Equal("p2", buttons[0].m_PlayerId);
		}
		finally
		{
			// Registering null drops the prefab, so later tests cannot load it.
			EngineHost.RegisterResource(path, null);
		}
	}

	[Fact]
	public void ADraggedButtonCrossesTheBorderItsCallerSetAfterCreatingIt()
	{
		RectTransform canvas = new GameObject("Canvas", typeof(RectTransform)).GetComponent<RectTransform>();
		CustomButton button = new GameObject("Btn", typeof(RectTransform)).AddComponent<CustomButton>();
		button.c_CanvasTransform = canvas;
		button.m_BtnBorderY = 100f;
		int crossed = 0;
		button.AddBtnCrossBorderListener(g => crossed++);
		// The frame runs only after the canvas and the border are set on the new button.
		EngineHost.RunFrame();

		// An upward drag lifts the button, which is then above the border at 200.
		button.OnBeginDrag(new PointerEventData(null) { delta = new Vector2(0f, 5f), position = new Vector2(0f, 200f) });
		Assert.Equal(1, crossed);
	}
}
