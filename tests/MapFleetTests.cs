// UIMapFleet with its UICountView: the ships and hold tabs, a good's description toggle and removing goods.
using System.Linq;
using UnityEngine;
using Xunit;

public class MapFleetTests
{
	/// <summary>
	/// OpenHold boots the map, adds the given counts of Rum and Spices to the profile's cargo,
	/// opens MapFleet and switches it to the hold tab.
	/// </summary>
	static GameObject OpenHold(int rum, int spices)
	{
		MapTestWorld.Boot();
		ProfileCargo cargo = Profile.instance.GetComponent<ProfileCargo>();
		cargo.Add(Assets.GetItem<GoodInfo>("Rum"), rum);
		cargo.Add(Assets.GetItem<GoodInfo>("Spices"), spices);
		GameObject frame = MapTestWorld.Open("MapFleet");
		frame.SendMessage("Hold");
		return frame;
	}

	static UIListItem[] Items(GameObject frame, string list)
	{
		// Only active list items are returned; inactive items under the list are ignored.
		return frame.transform.Find(list).GetComponentsInChildren<UIListItem>().Where(i => i.gameObject.activeSelf).ToArray();
	}

	static UIListItem Good(GameObject frame, string name)
	{
		// Single fails unless exactly one active good has that name.
		return Items(frame, "Goods").Single(i => ((MapGoodItem)i.item).good.name == name);
	}

	static bool Active(GameObject frame, string child) { return frame.transform.Find(child).gameObject.activeSelf; }

	[Fact]
	public void TabsListShipsAndGoodsAndRemovingTakesGoodsOut()
	{
		GameObject frame = OpenHold(3, 2);
		frame.SendMessage("Ships");
		Assert.True(Active(frame, "Ships") && !Active(frame, "Goods") && Active(frame, "Capacity"));
		// The ships tab must list the profile's ships in their order.
		Assert.Equal(Profile.instance.ships.ToArray(), Items(frame, "Ships").Select(i => i.item).ToArray());

		frame.SendMessage("Hold");
		Assert.True(!Active(frame, "Ships") && Active(frame, "Goods"));
		// The goods' counts, sorted descending, must be 3 and 2.
		Assert.Equal(new[] { 3, 2 }, Items(frame, "Goods").Select(i => ((MapGoodItem)i.item).count).OrderByDescending(c => c).ToArray());

		// Picking a good shows its description instead of the capacity; picking it again hides it.
		Good(frame, "Rum").SendMessage("Select");
		Assert.True(Active(frame, "Description") && !Active(frame, "Capacity"));
		Assert.Equal("Sailors pay well for it in every port", frame.transform.Find("Description").GetComponent<UILabel>().text);
		Good(frame, "Rum").SendMessage("Select");
		Assert.True(!Active(frame, "Description") && Active(frame, "Capacity"));

		Good(frame, "Rum").SendMessage("Select");
		frame.SendMessage("ClickRemoveGood");
		UICountView count = frame.GetComponentInChildren<UICountView>();
		// Removing Rum offers up to the 3 in the hold.
		Assert.Equal(3, count.maxCount);
		count.SendMessage("IncCount");
		count.SendMessage("IncCount");
		// Two increments and then Ok remove 2 of the 3, leaving 1 both in the hold and in the
		// list, and hide the count view.
		count.SendMessage("Ok");
		Assert.False(count.gameObject.activeSelf);
		Assert.Equal(1, Profile.instance.GetComponent<ProfileCargo>().GetCount(Assets.GetItem<GoodInfo>("Rum")));
		Assert.Equal(1, ((MapGoodItem)Good(frame, "Rum").item).count);
		Assert.True(Active(frame, "Description"), "the removed good stays picked");

		frame.SendMessage("ClickRemoveGood");
		// The same count view is reused. One increment removes the last Rum, so only Spices
		// remain, and with the picked good gone, Capacity replaces the description.
		count.SendMessage("IncCount");
		count.SendMessage("Ok");
		Assert.Equal("Spices", ((MapGoodItem)Items(frame, "Goods").Single().item).good.name);
		Assert.True(!Active(frame, "Description") && Active(frame, "Capacity"));
	}

	[Fact]
	public void CountViewMapsTheSliderToCountsInsideTheLimits()
	{
		GameObject frame = OpenHold(10, 0);
		Good(frame, "Rum").SendMessage("Select");
		frame.SendMessage("ClickRemoveGood");
		UICountView count = frame.GetComponentInChildren<UICountView>();
		UISlider slider = count.GetComponent<UISlider>();
		UILabel label = count.GetComponent<UILabel>();
		// The view opens at a count of 0 with the slider at 0.
		Assert.Equal(0, count.count);
		Assert.Equal(0f, slider.sliderValue);

		slider.sliderValue = 0.37f;
		// 0.37 of 10 is 3.7, which is shown as 4; the slider is not snapped to 0.4.
		Assert.Equal(4, count.count);
		Assert.Equal("4", label.text);
		Assert.Equal(0.37f, slider.sliderValue); // the slider keeps its exact place
		slider.sliderValue = 0.375f; // under 0.01: ignored
		Assert.Equal(4, count.count);
		count.SendMessage("IncCount");
		// IncCount from 4 to 5 sets the slider to 5 / 10 = 0.5.
		Assert.Equal(0.5f, slider.sliderValue);

		// Counts outside 0 to 10 are clamped, and IncCount and DecCount stop at those limits.
		count.count = 120;
		Assert.Equal(10, count.count);
		Assert.Equal(1f, slider.sliderValue);
		count.SendMessage("IncCount");
		Assert.Equal(10, count.count);
		count.count = -3;
		Assert.Equal(0, count.count);
		count.SendMessage("DecCount");
		Assert.Equal(0, count.count);

		count.SendMessage("Cancel");
		// Cancel hides the view and leaves all 10 Rum in the hold.
		Assert.False(count.gameObject.activeSelf);
		Assert.Equal(10, Profile.instance.GetComponent<ProfileCargo>().GetCount(Assets.GetItem<GoodInfo>("Rum")));
	}
}
