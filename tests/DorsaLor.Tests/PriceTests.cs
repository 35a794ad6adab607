/*
 * Two Price tests: one reads a shop config entry and writes it back in request form, the other
 * checks how ResourceInfo shows the player's balance against a crystal cost. The second test sets
 * the static GUIManager game manager and GUIPool, then clears both in finally so later tests don't
 * see them.
 */
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PriceTests
{
	[Fact]
	public void PriceFromJsonReadsAConfigPriceAndToJsonWritesTheRequestForm()
	{
		// A shop config entry as the list server sends it: numbers as text or as numbers.
		JSONClass json = (JSONClass)JSONNode.Parse(
			"{\"pricemagic\": \"0\", \"Crystals\": 150, \"discount\": 25, \"items\": \"5:2,7:1\", \"time\": 30}");

		Price price = Price.PriceFromJson(json);

		// Zero magic is skipped; 150 crystals at 25% off give 113; two item entries follow.
		Assert.Equal(3, price.m_PriceList.Count);
		Assert.Equal(0, price.GetMagicCountInPrice());
		Assert.Equal(113, price.GetCrystalsCountInPrice());
		// Magic is skipped, so crystals take index 0 and the first item entry, 5:2, sits at index
		// 1 with count 2.
		Assert.Equal(PriceType.Item, price.GetPriceType(1));
		Assert.Equal(2, price.GetResourcesCount(1));
		Assert.Equal(30, price.m_Time);
		// The request form carries only the discounted crystals; items and time are left out.
		Assert.Equal("{\"Crystals\":113}", price.ToJson().ToString());
	}

	[Fact]
	public void APriceInfoShowsThePlayersBalanceOfThePricedResourceAgainstTheCost()
	{
		ProfileGame game = new ProfileGame();
		FENNOVO.GUIManager.m_MyGameManager = game.m_Manager;
		FENNOVO.GUIPool pool = new GameObject("Pool").AddComponent<FENNOVO.GUIPool>();
		// Resource icons are parented under the pool itself so SetInfo has a transform to use.
		pool.m_TrsResourceIcons = pool.transform;
		try
		{
			game.m_Manager.m_LandLord.Crystals = 120;
			FENNOVO.ResourceInfo info = new GameObject("Res").AddComponent<FENNOVO.ResourceInfo>();
			info.m_Icon = info.gameObject.AddComponent<Image>();
			info.m_Amount = new GameObject("Amount").AddComponent<Text>();

			info.SetInfo(new Price(PriceType.Crystals, 300).m_PriceList[0]);
			// A balance of 120 is below the cost of 300, so the balance alone is wrapped in the
			// red color tag.
			Assert.Equal("<color=" + FENNOVO.GUIColors.RED_HEX + ">120</color> / 300", info.m_Amount.text);
		}
		finally
		{
			FENNOVO.GUIManager.m_MyGameManager = null;
			FENNOVO.GUIPool.m_Instance = null;
		}
	}
}
