using System;
using Avalonia.ReactiveUI;
using ReactiveUI;
using System.Text.RegularExpressions;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gml.Launcher.ViewModels.Pages;

namespace Gml.Launcher.Views.Pages;

public partial class LoginPageView : ReactiveUserControl<LoginPageViewModel>
{
    public LoginPageView()
    {
        // Activation registers nothing yet; kept so ReactiveUI activates the bound view model.
        this.WhenActivated(disposables => 
        {
		});
        AvaloniaXamlLoader.Load(this);
    }
    
    // Фильтрует недопустимые символы в логине
    private void OnLoginTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Fires on every edit, including the one made by setting Text below; the filter is
        // idempotent, so the second pass changes nothing. Pasted forbidden characters are stripped
        // here, not rejected; an edit with nothing to strip keeps its caret.
        if (sender is TextBox textBox && !string.IsNullOrEmpty(textBox.Text))
        {
            // Удаляем все символы, кроме разрешенных
            var text = Regex.Replace(textBox.Text, @"[^a-zA-Z0-9_]", "");
            if (text == textBox.Text) return;
            textBox.Text = text;
            // Ставим курсор в конец, если что-то удалено
            textBox.CaretIndex = textBox.Text.Length;
        }
    }
}
