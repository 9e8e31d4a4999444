/*
 * A text block that always reads Launcher.
 */
using Avalonia.Controls;

namespace Gml.Launcher.Views.Components;

public class LogoComponent : TextBlock
{
    public LogoComponent() => Text = "Launcher";
}
