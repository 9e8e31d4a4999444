// A plain stand-in for the launcher's sign-in server: accounts live in memory while it runs,
// and a login named in the configuration as TwoFactor:<login> needs that code to sign in.
using System.Collections.Concurrent;
using System.Security.Cryptography;

var app = WebApplication.CreateBuilder(args).Build();
var accounts = new ConcurrentDictionary<string, string>();

app.MapPost("/api/auth/signup", (Credentials user) => accounts.TryAdd(user.Login, user.Password)
    ? Results.Ok(new { })
    : Results.Json(new { errors = new[] { "Этот логин уже занят" } }, statusCode: 409));

app.MapPost("/api/auth/signin", (Credentials user) =>
{
    if (!accounts.TryGetValue(user.Login, out var password) || password != user.Password)
        return Results.Json(new { errors = new[] { "Неверный логин или пароль" } }, statusCode: 401);
    var code = app.Configuration[$"TwoFactor:{user.Login}"];
    if (code is not null && user.TwoFactorCode != code)
        return string.IsNullOrEmpty(user.TwoFactorCode)
            ? Results.Json(new { twoFactorRequired = true }, statusCode: 401)
            : Results.Json(new { twoFactorRequired = true, errors = new[] { "Неверный код" } }, statusCode: 401);
    return Results.Ok(new { name = user.Login, accessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)) });
});

app.Run();

record Credentials(string Login, string Password, string? TwoFactorCode);

public partial class Program;
