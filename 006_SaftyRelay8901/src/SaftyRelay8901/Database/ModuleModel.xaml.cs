/*
 * Toolbox entry control that shows a module's picture and display name. Hovering tints its
 * background. Pressing it marks it selected with a blue border and records it as the toolbox
 * selection in WorkviewOperation.HandlerInfo.
 */
using System.Windows.Media;

namespace SaftyRelay8901.Database
{
    /// <summary>
    /// Interaction logic for ModuleModel.xaml
    /// </summary>
    public partial class ModuleModel 
    {
        #region Members
        private bool isSelected = false;
        /// <summary>
        /// Reads the hover color as text from an application resource when each item is created, so
        /// that resource must be loaded first.
        /// </summary>
        private SolidColorBrush Over = new System.Windows.Media.SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString(System.Windows.Application.Current.TryFindResource("SaftyRelay8901_Sensors_MouseOverBackground").ToString()));
        private SolidColorBrush Selected = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(1, 64, 162));
        #endregion
        #region Constructor
        /// <summary>
        /// className becomes the element Name, so it must be a valid WPF element name. The image
        /// and both brushes are frozen, which makes them read-only.
        /// </summary>
        public ModuleModel(string className,string displayName, DrawingImage image)
        {
            InitializeComponent();
            this.Name = className;
            name.Text = displayName;
            Pic.Source = image;
            Pic.Source.Freeze();
            Over.Freeze();
            Selected.Freeze();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Write-only: true applies the hover brush, and false makes the background transparent.
        /// </summary>
        public bool IsMouseOver
        {
            set
            {
                if (value)
                {
                    Item.Background = Over;
                }
                else
                {
                    Item.Background = System.Windows.Media.Brushes.Transparent;
                }
            }
        }
        /// <summary>
        /// Selecting draws a 1-pixel border in the selected color; clearing it removes the border
        /// by setting the thickness to 0.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                if (value)
                {
                    Item.BorderBrush = Selected;
                    Item.BorderThickness = new System.Windows.Thickness(1);
                }
                else
                {
                    Item.BorderBrush = System.Windows.Media.Brushes.Transparent;
                    Item.BorderThickness = new System.Windows.Thickness(0);
                }
            }
        }
        #endregion
        #region Events
        private void Item_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsMouseOver = true;
        }
        private void Item_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsMouseOver = false;
        }
        /// <summary>
        /// MouseDown Item
        /// </summary>
        private void Item_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsSelected = true;
            WorkviewOperation.HandlerInfo.ToolboxSelectedItem = this;
        }
        #endregion
    }
}
