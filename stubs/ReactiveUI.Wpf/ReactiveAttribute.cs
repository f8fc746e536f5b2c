// Stand-in for ReactiveUI.Fody's [Reactive] attribute: it lets 001_DeviceViewer compile where the
// real package is not served (Linux). There is no Fody weaving here, so a [Reactive] property stays
// a plain auto-property and raises no PropertyChanged: bindings and WhenAnyValue do not see its
// changes. That is accepted for a build-only stand-in; with the real package (Windows) the
// property is woven into RaiseAndSetIfChanged.

using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Marks a property of a ReactiveObject whose setter should raise change notifications.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
