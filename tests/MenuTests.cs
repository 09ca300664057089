/*
 * Builds the menu bar with the launched delegate and checks that its items replace the stock ones
 * and call the MacMenu hooks.
 */
using UIKit;

namespace Stereomonoizer.Tests;

public class MenuTests
{
	/// <summary>
	/// Flattens nested menus, inline groups included, into their actions; any other leaf element
	/// would fail the cast.
	/// </summary>
	static IEnumerable<UIAction> Items(UIMenu menu) => menu.Children.SelectMany(e => e is UIMenu inner ? Items(inner) : [(UIAction)e]);

	[Fact]
	public void TheAppsItemsReplaceTheStockOnesAndCallTheirHooks()
	{
		var builder = new UIMenuBuilder();
		Launched.Delegate.BuildMenu(builder);
		var menus = builder.Root.Children.Cast<UIMenu>().ToList();
		Assert.Equal(["About StereoMonoizer", "Preferences…", "License…", "Check for Updates…", "Quit"], Items(menus[0]).Select(a => a.Title));
		Assert.Equal(["StereoMonoizer Help"], Items(menus[1]).Select(a => a.Title));

		var picked = new List<string>();
		MacMenu.OnAbout = () => picked.Add("about");
		MacMenu.OnPreferences = () => picked.Add("preferences");
		MacMenu.OnLicense = () => picked.Add("license");
		MacMenu.OnCheckUpdates = () => picked.Add("updates");
		MacMenu.OnHelp = () => picked.Add("help");
		// The last item, Quit, is left out, as no hook is checked for it.
		foreach (var item in Items(menus[0]).SkipLast(1).Concat(Items(menus[1])))
			item.Handler(item);
		Assert.Equal(["about", "preferences", "license", "updates", "help"], picked);
	}

	[Fact]
	public void AMissingMenuLeavesTheMenusAsTheyStand()
	{
		var builder = new UIMenuBuilder();
		builder.RemoveMenu(UIMenuIdentifier.Help.GetConstant()!);
		Launched.Delegate.BuildMenu(builder);
		// With Help removed beforehand, BuildMenu must not throw and the Application menu keeps
		// its five items.
		Assert.Equal(5, Items((UIMenu)Assert.Single(builder.Root.Children)).Count());
	}
}
