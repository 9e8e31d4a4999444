/*
 * A button whose content is an SVG icon beside a text block, each bound to the button's own Text,
 * IconPath and IconSize, so setting those updates the children.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Gml.Launcher.Views.Components;

public class GmlButton : Button
{
    public static readonly StyledProperty<string?> TextProperty =
        AvaloniaProperty.Register<GmlButton, string?>(nameof(Text));

    public static readonly StyledProperty<string?> IconPathProperty =
        AvaloniaProperty.Register<GmlButton, string?>(nameof(IconPath));

    public static readonly StyledProperty<double> IconSizeProperty =
        AvaloniaProperty.Register<GmlButton, double>(nameof(IconSize));

    public GmlButton()
    {
        // The base URI lets a relative IconPath resolve against the app's own assets; IconSize
        // drives both width and height, keeping the icon square.
        var icon = new Avalonia.Svg.Skia.Svg(new Uri("avares://Gml.Launcher/"))
        {
            [!Avalonia.Svg.Skia.Svg.PathProperty] = this[!IconPathProperty],
            [!WidthProperty] = this[!IconSizeProperty],
            [!HeightProperty] = this[!IconSizeProperty]
        };
        var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, [!TextBlock.TextProperty] = this[!TextProperty] };
        Content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Children = { icon, text } };
    }

    /// <summary>
    /// Reports itself as Button for styling, so Button's theme and styles apply.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Button);

    public string? Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string? IconPath
    {
        get => GetValue(IconPathProperty);
        set => SetValue(IconPathProperty, value);
    }

    public double IconSize
    {
        get => GetValue(IconSizeProperty);
        set => SetValue(IconSizeProperty, value);
    }
}
