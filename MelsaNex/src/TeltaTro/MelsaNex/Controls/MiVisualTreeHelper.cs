using System.Windows;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// Looks up elements in a visual tree.
    /// </summary>
    public static class MiVisualTreeHelper
    {
        /// <summary>
        /// The first element of type T named name below parent (depth first); null when none.
        /// </summary>
        public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T element = child as T;
                if (element != null && element.Name == name)
                {
                    return element;
                }
                T found = FindVisualChildByName<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
