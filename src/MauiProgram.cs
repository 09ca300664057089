/*
 * Builds the MAUI app host with App as its application type.
 */
using Microsoft.Maui.Controls.Hosting;

namespace Stereomonoizer;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp() => MauiApp.CreateBuilder().UseMauiApp<App>().Build();
}
