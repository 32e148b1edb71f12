/*
 * Loads stored settings, builds Data from them, and opens the settings page inside navigation.
 */
namespace G_Judge;

public class App : Application
{
	public Settings settings = new Settings();
	public Data data;

	public App()
	{
		settings.LoadSettings();
		data = new Data(settings);
	}

	protected override Window CreateWindow(IActivationState activationState) =>
		new Window(new NavigationPage(new SettingsPage()));
}
