using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// A frame on a layout's page: its content in a border (DesignerItemBorder in its template),
    /// turned by its rotation about its centre, drawn as selected or active.
    /// </summary>
    public class DesignerItem : ContentControl, IFrame
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerItem));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(DesignerItem));

        private readonly RotateTransform _rotation = new RotateTransform();

        public DesignerItem(LayoutItem item)
        {
            Item = item;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = _rotation;
        }

        public LayoutItem Item { get; private set; }

        /// <summary>
        /// Degrees, counterclockwise as the host measures them.
        /// </summary>
        public double RotationAngle
        {
            get { return -_rotation.Angle; }
            set { _rotation.Angle = -value; }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
