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
		PointerEventData click = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

		button.OnPointerClick(click);
		Assert.Equal(1, clicks);

		// While the tutorial block is on, a click does nothing.
		button.BlockForTutorial(true);
		button.OnPointerClick(click);
		Assert.Equal(1, clicks);

		// Lifting the tutorial block keeps a switched-off button off.
		button.SwitchButton(true);
		button.BlockForTutorial(false);
		button.OnPointerClick(click);
		Assert.Equal(1, clicks);

		// Clicks go through again only once the button is switched back on.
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
		toggle.BlockForTutorial(true);
		toggle.SwitchElement(false, false);
		toggle.SwitchElement(true, false);
		toggle.SwitchElement(false, false);

		// The toggle was switched on again while blocked, and the click still leaves it off.
		toggle.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
		Assert.False(toggle.isOn);
	}
}
