/*
 * Holds the login page's state and talks to the auth server. Commands switch between sign-in and
 * sign-up mode or submit the form. Both submit paths post the current fields through Send, which
 * copies the reply's errors into Errors. A clean sign-up returns to sign-in mode, and a sign-in
 * sets either IsTwoFactorRequired or User.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;

namespace Gml.Launcher.ViewModels.Pages;

/// <summary>
/// Shape of every auth reply: Errors stays null on success, and AccessToken is null both on refusal
/// and while a second factor is still needed.
/// </summary>
public record AuthResponse(string? Name, string? AccessToken, string[]? Errors, bool TwoFactorRequired);

public class LoginPageViewModel : ReactiveObject
{
    private readonly HttpClient _httpClient;
    private readonly ObservableAsPropertyHelper<bool> _canSubmit;
    private readonly ObservableAsPropertyHelper<bool> _isProcessing;
    private bool _isRegisterMode;
    private string _login = string.Empty;
    private string _password = string.Empty;
    private string _repeatPassword = string.Empty;
    private string _twoFactorCode = string.Empty;
    private IReadOnlyList<string> _errors = [];
    private bool _isTwoFactorRequired;
    private AuthResponse? _user;

    public LoginPageViewModel(HttpClient httpClient)
    {
        _httpClient = httpClient;
        ShowLoginCommand = ReactiveCommand.Create(() => SetMode(false));
        ShowRegisterCommand = ReactiveCommand.Create(() => SetMode(true));
        SubmitCommand = ReactiveCommand.CreateFromTask(Submit);
        ConfirmTwoFactorCommand = ReactiveCommand.CreateFromTask(SignIn);
        // Only login and password gate submission, so register mode with an empty repeat password
        // can still submit and is then stopped by the mismatch check.
        _canSubmit = this.WhenAnyValue(x => x.Login, x => x.Password, (login, password) => login != "" && password != "")
            .ToProperty(this, x => x.CanSubmit);
        // True while either command runs, so the form reports busy for sign-in, sign-up and code
        // confirmation alike.
        _isProcessing = SubmitCommand.IsExecuting.CombineLatest(ConfirmTwoFactorCommand.IsExecuting, (a, b) => a || b)
            .ToProperty(this, x => x.IsProcessing);
        // IsSubmitVisible and SubmitButtonText are computed rather than stored, so their bindings
        // refresh only because these notifications are raised.
        this.WhenAnyValue(x => x.IsProcessing, x => x.IsRegisterMode).Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(IsSubmitVisible));
            this.RaisePropertyChanged(nameof(SubmitButtonText));
        });
    }

    public ReactiveCommand<Unit, Unit> ShowLoginCommand { get; }
    public ReactiveCommand<Unit, Unit> ShowRegisterCommand { get; }
    public ReactiveCommand<Unit, Unit> SubmitCommand { get; }
    public ReactiveCommand<Unit, Unit> ConfirmTwoFactorCommand { get; }

    public bool CanSubmit => _canSubmit.Value;
    public bool IsProcessing => _isProcessing.Value;
    public bool IsSubmitVisible => !IsProcessing;
    public string SubmitButtonText => IsRegisterMode ? "Зарегистрироваться" : "Войти";

    public bool IsRegisterMode
    {
        get => _isRegisterMode;
        set => this.RaiseAndSetIfChanged(ref _isRegisterMode, value);
    }

    public string Login
    {
        get => _login;
        set => this.RaiseAndSetIfChanged(ref _login, value);
    }

    public string Password
    {
        get => _password;
        set => this.RaiseAndSetIfChanged(ref _password, value);
    }

    public string RepeatPassword
    {
        get => _repeatPassword;
        set => this.RaiseAndSetIfChanged(ref _repeatPassword, value);
    }

    public string TwoFactorCode
    {
        get => _twoFactorCode;
        set => this.RaiseAndSetIfChanged(ref _twoFactorCode, value);
    }

    public IReadOnlyList<string> Errors
    {
        get => _errors;
        set => this.RaiseAndSetIfChanged(ref _errors, value);
    }

    public bool IsTwoFactorRequired
    {
        get => _isTwoFactorRequired;
        set => this.RaiseAndSetIfChanged(ref _isTwoFactorRequired, value);
    }

    public AuthResponse? User
    {
        get => _user;
        set => this.RaiseAndSetIfChanged(ref _user, value);
    }

    private void SetMode(bool register)
    {
        IsRegisterMode = register;
        Errors = [];
    }

    private async Task Submit()
    {
        // In register mode a password mismatch is reported without any request, and a sign-up
        // reply with no errors switches back to login mode with Login and Password still filled,
        // so the next submit signs in with them.
        if (!IsRegisterMode)
            await SignIn();
        else if (Password != RepeatPassword)
            Errors = ["Пароли не совпадают"];
        else if (await Send("signup") is { Errors: null })
            IsRegisterMode = false;
    }

    private async Task SignIn()
    {
        if (await Send("signin") is not { } answer)
            return;
        IsTwoFactorRequired = answer.TwoFactorRequired;
        // No token means the login or code was refused, so the code is cleared for a fresh entry;
        // with a token the whole reply becomes User.
        if (answer.AccessToken is null)
            TwoFactorCode = string.Empty;
        else
            User = answer;
    }

    private async Task<AuthResponse?> Send(string action)
    {
        try
        {
            // Status codes are not checked: refusals still have their body read, since errors and
            // the two-factor flag arrive there.
            using var response = await _httpClient.PostAsJsonAsync($"api/auth/{action}", new { Login, Password, TwoFactorCode });
            var answer = await response.Content.ReadFromJsonAsync<AuthResponse>();
            Errors = answer?.Errors ?? [];
            return answer;
        }
        catch (Exception e)
        {
            // Any failure, from an unreachable server to an unreadable body, becomes one message
            // and a null reply, which Submit and SignIn treat as no change.
            Errors = [e.Message];
            return null;
        }
    }
}
