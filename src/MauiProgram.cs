/*
 * Builds the MAUI app host with App as its application.
 */
namespace G_Judge;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp() => MauiApp.CreateBuilder().UseMauiApp<App>().Build();
}
