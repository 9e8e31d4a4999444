/*
 * Starts App as a desktop application with ReactiveUI, passing the command-line arguments on to
 * it.
 */
using Avalonia;
using Avalonia.ReactiveUI;

namespace Gml.Launcher;

public static class Program
{
    public static void Main(string[] args) => AppBuilder.Configure<App>()
        .UsePlatformDetect()
        .WithInterFont()
        .UseReactiveUI()
        .StartWithClassicDesktopLifetime(args);
}
