// Stand-in for the judge's tablet. It does the platform's part of a MAUI start (MauiProgram,
// the App from its services, the App's window), prints the page in front as text and turns typed
// lines into taps and typing:
//   tap NAME          clicks the button of that name
//   enter NAME TEXT   sets the text of that entry (no TEXT clears it)
// End of input ends it.
using G_Judge;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

var mauiApp = MauiProgram.CreateMauiApp();
var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
var window = ((IApplication)app).CreateWindow(null);

while (true)
{
	var page = window.Content is NavigationPage nav ? nav.CurrentPage : (Page)window.Content;
	var views = ((Layout)((ContentPage)page).Content).Children.OfType<View>()
		.Where(v => v.StyleId != null).ToDictionary(v => v.StyleId);

	Console.WriteLine($"== {page.Title} ==");
	foreach (var (name, view) in views)
		Console.WriteLine(view switch
		{
			Button b => $"{name} [{b.Text}] {(b.Background as SolidColorBrush)?.Color?.ToArgbHex() ?? ""}",
			Entry e => $"{name} = {e.Text}",
			Label l => $"{name}: {l.Text}",
			_ => name,
		});

	var line = Console.ReadLine();
	if (line == null)
		break;
	var words = line.Trim().Split(' ', 3);
	var target = words.Length > 1 && views.TryGetValue(words[1], out var v) ? v : null;
	if (words[0] == "tap" && target is Button button)
		button.SendClicked();
	else if (words[0] == "enter" && target is Entry entry)
		entry.Text = words.Length > 2 ? words[2] : "";
	else
		Console.WriteLine($"Unknown: {line}");
}
