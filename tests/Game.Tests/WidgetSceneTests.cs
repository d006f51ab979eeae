using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The developer test scenes of the table view, the carousel and the gauge bar, each loaded as the Player's --scene loads it.</summary>
public class WidgetSceneTests
{
	[Fact]
	public void TheTableViewGrowsTheCellAtTheTop()
	{
		using (GamePlayer player = GamePlayer.Boot(null, "TestUITableView"))
		{
			UITableView table = player.Find("tableView").GetComponent<UITableView>();
			Assert.Equal(20, table.tableRootTransform.childCount);

			player.Command("drag CellRoot0/CellContentRoot/CellContent 0 130");
			player.Command("wait 2");
			// The drag coasts on and springs to a cell boundary: that cell is 250 high with its info shown, the next 120.
			int top = Mathf.RoundToInt(table.contentOffset.y / 120f);
			Assert.True(top > 0);
			Assert.Equal(250f, table.dequeReusableTableViewCellAtIndex(top).GetComponent<BoxCollider>().size.y, 1);
			Assert.Equal(120f, table.dequeReusableTableViewCellAtIndex(top + 1).GetComponent<BoxCollider>().size.y, 1);
			string dump = player.Dump();
			Assert.Single(Regex.Matches(dump, "/monsterInfo\n"));
			Assert.Contains("CellRoot" + top + "/CellContentRoot/CellContent/monsterInfoHolder/monsterInfo\n", dump);
			// Cells three or more above the top one are hidden.
			Assert.DoesNotContain("CellRoot" + (top - 3) + "/CellContentRoot/CellContent\n", dump);
			Assert.Contains("CellRoot" + (top - 2) + "/CellContentRoot/CellContent\n", dump);
		}
	}

	/// <summary>The scene answers the carousel by logging the focused and the selected item.</summary>
	[Fact]
	public void TheCarouselShowsTheDeckMonstersAndLogsFocusAndSelect()
	{
		StringWriter log = new StringWriter();
		TextWriter err = Console.Error;
		Console.SetError(log);
		try
		{
			using (GamePlayer player = GamePlayer.Boot(null, "TestUIEllipseScroll"))
			{
				// The carousel's values are the scene file's: set here, then laid out again as its Awake does.
				UIEllipseScroll carousel = player.Find("ellipseScroll").GetComponent<UIEllipseScroll>();
				carousel.numberOfItems = 5;
				carousel.firstItemAngleOffset = 270;
				carousel.ellipseWidth = 600;
				carousel.ellipseHeight = 200;
				carousel.ellipseDefaultItem = (GameObject)Resources.Load("ellipseDefaultItem", typeof(GameObject));
				carousel.reloadEllipse(true);
				player.Command("wait 1");
				string dump = player.Dump();
				for (int n = 1; n <= 5; n++)
					Assert.Contains("/ItemContent texture=monster_" + n + "\n", dump);
				// The first item is clicked.
				player.Command("click ItemContent");
			}
		}
		finally
		{
			Console.SetError(err);
		}
		Assert.Contains("focusItemAtIndex: 0", log.ToString());
		Assert.Contains("selectItemAtIndex: 0", log.ToString());
	}

	/// <summary>SetValueAnimation's third argument is the number of full bars before the last fill.</summary>
	[Fact]
	public void TheHpBarFillsThreeTimesOverAndStopsAt90Percent()
	{
		using (GamePlayer player = GamePlayer.Boot(null, "TestAnimation", 1f))
		{
			UISlider bar = player.Find("hpBar").GetComponent<UIGaugeBar>().percentageSlider;
			int fills = 0;
			float last = bar.sliderValue;
			for (int i = 0; i < 120; i++)
			{
				player.Command("wait 0.0333");
				if (last < 0.999f && bar.sliderValue >= 0.999f) fills++;
				last = bar.sliderValue;
			}
			Assert.Equal(3, fills);
			Assert.Equal(0.9f, bar.sliderValue, 3);
		}
	}
}
