/*
 * A border holding a stack panel, whose Spacing is taken from the border's own Spacing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Metadata;

namespace Gml.Launcher.Views.Components;

public class StackFrameBorder : Border
{
    public static readonly StyledProperty<double> SpacingProperty =
        StackPanel.SpacingProperty.AddOwner<StackFrameBorder>();

    private readonly StackPanel _panel = new();

    public StackFrameBorder()
    {
        _panel[!StackPanel.SpacingProperty] = this[!SpacingProperty];
        Child = _panel;
    }

    public double Spacing
    {
        get => GetValue(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }

    /// <summary>
    /// Marked as content, so controls written inside the border in XAML go straight into the inner
    /// panel.
    /// </summary>
    [Content]
    public Avalonia.Controls.Controls Items => _panel.Children;
}
