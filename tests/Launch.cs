/*
 * Launches the app once for all tests through its entry point and checks the window it opens.
 */
using UIKit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Stereomonoizer.Tests;

static class Launched
{
	static readonly Lazy<AppDelegate> launch = new(() =>
	{
		// The UIKit stub's Main returns after launching, so this call completes and leaves the
		// delegate on SharedApplication.
		typeof(AppDelegate).Assembly.EntryPoint!.Invoke(null, [Array.Empty<string>()]);
		return (AppDelegate)UIApplication.SharedApplication.Delegate!;
	});

	public static AppDelegate Delegate => launch.Value;
}

public class LaunchTests
{
	[Fact]
	public void TheEntryPointLaunchesTheAppWithItsWindow()
	{
		Assert.IsType<App>(Launched.Delegate.Application);
		Assert.IsType<ContentPage>(Assert.Single(Launched.Delegate.Application.Windows).Content);
	}
}
