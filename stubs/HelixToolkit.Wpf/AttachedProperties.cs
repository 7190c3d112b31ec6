// Stand-in for HelixToolkit's attached properties (vendor library, not served by NuGet here).
// Written from the call made by bravobex3DExecutor (AttachedProperties.GetName) only.
using System.Windows;

namespace HelixToolkit
{
    /// <summary>
    /// The name attached to a model part (by whoever built the model); null when none is attached.
    /// </summary>
    public static class AttachedProperties
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached("Name", typeof(string), typeof(AttachedProperties));

        public static string GetName(DependencyObject element)
        {
            return (string)element.GetValue(NameProperty);
        }
    }
}
