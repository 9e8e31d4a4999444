/*
 * Headless UI tests that drive the login page through its view model against an in-process auth
 * server. Each test gets a fresh page in a shown window and a fresh server, and fills or reads the
 * page's text boxes by position.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.ReactiveUI;
using Gml.Launcher.ViewModels.Pages;
using Gml.Launcher.Views.Components;
using Gml.Launcher.Views.Pages;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(Gml.Launcher.Tests.LoginPageTests))]

namespace Gml.Launcher.Tests;

public class LoginPageTests
{
    private readonly LoginPageViewModel _viewModel;
    private readonly LoginPageView _view;
    private readonly Window _window;
    private readonly TextBox[] _boxes;

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own host and an empty account
    /// store; alex is the one login that needs code 123456.
    /// </summary>
    public LoginPageTests() : this(new WebApplicationFactory<global::Program>()
        .WithWebHostBuilder(host => host.UseSetting("TwoFactor:alex", "123456")).CreateClient()) { }

    private LoginPageTests(HttpClient client)
    {
        _viewModel = new LoginPageViewModel(client);
        _view = new LoginPageView { DataContext = _viewModel };
        _window = new Window { Content = _view };
        _window.Show();
        // Boxes are taken in logical order, and the tests treat them as login, password, repeat
        // password and two-factor code.
        _boxes = _view.GetLogicalDescendants().OfType<TextBox>().ToArray();
    }

    /// <summary>
    /// Found through the assembly attribute above, this runs the app on Avalonia's headless
    /// platform with ReactiveUI.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI();

    /// <summary>
    /// Fills boxes from the first one on and leaves later boxes untouched; the text reaches the
    /// view model through the bindings.
    /// </summary>
    private void Fill(params string[] texts)
    {
        for (var i = 0; i < texts.Length; i++)
            _boxes[i].Text = texts[i];
    }

    private async Task Register(string login, string password, string repeat)
    {
        await _viewModel.ShowRegisterCommand.Execute();
        Fill(login, password, repeat);
        await _viewModel.SubmitCommand.Execute();
    }

    /// <summary>
    /// Checks rendered text rather than view-model state, and counts only a block that is
    /// effectively visible.
    /// </summary>
    private bool Shown(string text) =>
        _view.GetLogicalDescendants().OfType<TextBlock>().Any(t => t.Text == text && t.IsEffectivelyVisible);

    [AvaloniaFact]
    public void LoginBoxStripsForbiddenCharacters()
    {
        _boxes[0].Focus();
        // The view's filter must drop the '!', the space and the Cyrillic letter, and the model
        // must see the same filtered text.
        _window.KeyTextInput("ab! cД_1");
        Assert.Equal("abc_1", _boxes[0].Text);
        Assert.Equal("abc_1", _viewModel.Login);
        // Two inserts after the first character must land in order, so the caret has to advance
        // past each kept character.
        _boxes[0].CaretIndex = 1;
        _window.KeyTextInput("x");
        _window.KeyTextInput("y");
        Assert.Equal("axybc_1", _boxes[0].Text);
    }

    [AvaloniaFact]
    public async Task RegistersThenSignsIn()
    {
        await Register("bob", "pw", "pw");
        Assert.False(_viewModel.IsRegisterMode);
        await _viewModel.SubmitCommand.Execute();
        Assert.Equal("bob", _viewModel.User?.Name);
        await Register("bob", "pw", "pw");
        Assert.True(Shown("Этот логин уже занят"));
    }

    [AvaloniaFact]
    public async Task WrongPasswordShowsServerError()
    {
        await Register("bob", "pw", "pw");
        Fill("bob", "bad");
        await _viewModel.SubmitCommand.Execute();
        Assert.True(Shown("Неверный логин или пароль"));
        Assert.Null(_viewModel.User);
    }

    [AvaloniaFact]
    public async Task DifferingPasswordsAreRefusedWithoutRequest()
    {
        await Register("bob", "pw", "px");
        Assert.True(Shown("Пароли не совпадают"));
        await _viewModel.ShowLoginCommand.Execute();
        Assert.Empty(_viewModel.Errors);
        await _viewModel.SubmitCommand.Execute();
        Assert.True(Shown("Неверный логин или пароль"));
    }

    [AvaloniaFact]
    public async Task SecondFactorRefusesWrongCodeThenSignsIn()
    {
        await Register("alex", "pw", "pw");
        await _viewModel.SubmitCommand.Execute();
        Assert.True(_viewModel.IsTwoFactorRequired);
        // A wrong code leaves the flag set and clears the box, because SignIn empties
        // TwoFactorCode whenever no token comes back.
        _boxes[3].Text = "111111";
        await _viewModel.ConfirmTwoFactorCommand.Execute();
        Assert.True(Shown("Неверный код"));
        Assert.Equal("", _boxes[3].Text);
        Assert.True(_viewModel.IsTwoFactorRequired);
        _boxes[3].Text = "123456";
        await _viewModel.ConfirmTwoFactorCommand.Execute();
        Assert.False(_viewModel.IsTwoFactorRequired);
        Assert.Equal("alex", _viewModel.User?.Name);
    }

    [AvaloniaFact]
    public async Task SubmitNeedsBothFieldsAndSurvivesUnreachableServer()
    {
        // A page pointed at an address that is expected to refuse connections, to check that the
        // failed request ends as an error message rather than an exception.
        var page = new LoginPageTests(new HttpClient { BaseAddress = new Uri("http://127.0.0.1:9") });
        // The first GmlButton on the page is taken as the submit button, whose IsEnabled is
        // expected to follow CanSubmit.
        var submit = page._view.GetLogicalDescendants().OfType<GmlButton>().First();
        page.Fill("bob", "");
        Assert.False(submit.IsEnabled);
        page.Fill("bob", "pw");
        Assert.True(submit.IsEnabled);
        await page._viewModel.SubmitCommand.Execute();
        Assert.NotEmpty(page._viewModel.Errors);
    }
}
