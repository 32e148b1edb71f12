using CommunityToolkit.Mvvm.Messaging.Messages;

namespace G_Judge;

public static class Utils
{
	/// <summary>No toast service exists on this target: the message goes to the console output.</summary>
	public static void ShowToast(string message) => Console.WriteLine("Toast: " + message);
}

/// <summary>Tells the other pages that an item, such as the settings, has changed.</summary>
public class SendItemMessage(string value) : ValueChangedMessage<string>(value);

/// <summary>Asks an open settings page to redraw from settings.</summary>
public class UpdateSettingsMessage;
