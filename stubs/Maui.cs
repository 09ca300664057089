// Stand-in for MAUI's Mac Catalyst-only MauiUIApplicationDelegate: the launch as MAUI does it, without UIKit's windows.
using Foundation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using UIKit;

namespace Microsoft.Maui;

public abstract class MauiUIApplicationDelegate : UIResponder
{
	public IApplication Application { get; private set; } = null!;

	protected abstract MauiApp CreateMauiApp();

	public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
	{
		var services = CreateMauiApp().Services;
		Application = services.GetRequiredService<IApplication>();
		Application.CreateWindow(new ActivationState(new MauiContext(services)));
		return true;
	}
}
