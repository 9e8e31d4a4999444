/*
 * Two sequence converters for bindings: one yields the first item, or null for a null or empty
 * sequence, and the other is true only for a non-null sequence with items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Data.Converters;

namespace Gml.Launcher.Core.Converters;

public class FirstElementConverter() : FuncValueConverter<IEnumerable<object>?, object?>(items => items?.FirstOrDefault())
{
    public object ProvideValue(IServiceProvider serviceProvider) => this;
}

public class HasElementsConverter() : FuncValueConverter<IEnumerable<object>?, bool>(items => items?.Any() == true)
{
    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
