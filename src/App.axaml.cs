/*
 * Sets up the desktop window once Avalonia is ready: it picks the server address, gives the login
 * view model an HttpClient based on it, and shows the login page under a title that follows the
 * signed-in user.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Gml.Launcher.ViewModels.Pages;
using Gml.Launcher.Views.Pages;
using ReactiveUI;

namespace Gml.Launcher;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // The first command-line argument, if any, is the server base address, and with none
            // the local address is used; a value that is not an absolute URI makes the Uri
            // constructor throw.
            var server = desktop.Args is [var address, ..] ? address : "http://127.0.0.1:5000";
            var viewModel = new LoginPageViewModel(new HttpClient { BaseAddress = new Uri(server) });
            desktop.MainWindow = new Window
            {
                Width = 800,
                Height = 640,
                Content = new LoginPageView { DataContext = viewModel },
                [!Window.TitleProperty] = viewModel.WhenAnyValue(x => x.User)
                    .Select(user => user is null ? "Launcher" : $"Launcher — {user.Name}")
                    .ToBinding()
            };
        }

        base.OnFrameworkInitializationCompleted();
    }
}
