// Stand-in for the tablet's main thread. Microsoft.Maui.Essentials' MainThread throws
// NotImplementedInReferenceAssemblyException on plain net10.0, where no platform UI thread exists,
// so this one, compiled into the app, runs the work on the calling thread.
namespace Microsoft.Maui.ApplicationModel;

public static class MainThread
{
	public static Task InvokeOnMainThreadAsync(Action action)
	{
		action();
		return Task.CompletedTask;
	}

	public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
}
