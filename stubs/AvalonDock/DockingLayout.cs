// Stand-in for the AvalonDock docking layout (http://schemas.xceed.com/wpf/xaml/avalondock), which no
// registry here serves. It holds only the layout elements SaftyRelay8903's MainArea.xaml uses and lays
// their children out: panels split their space evenly along their orientation with a splitter between
// neighbours, panes show their documents/anchorables as tabs. Docking, floating and closing are not kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "AvalonDockStandIn")]

namespace AvalonDockStandIn
{
    /// <summary>
    /// The docking area: shows its layout root.
    /// </summary>
    public class DockingManager : Decorator
    {
    }

    /// <summary>
    /// The root of the layout: shows its top panel.
    /// </summary>
    public class LayoutRoot : Decorator
    {
    }

    /// <summary>
    /// Lays its children side by side (Horizontal) or one above the other (Vertical), each taking an
    /// equal share, with a splitter between neighbours to resize them.
    /// </summary>
    public class LayoutPanel : Grid
    {
        /// <summary>
        /// Direction in which the children follow each other.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            List<UIElement> children = Children.Cast<UIElement>().ToList();
            for (int i = 0; i < children.Count; i++)
            {
                if (i > 0)
                {
                    GridSplitter splitter = new GridSplitter()
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch
                    };
                    AddCell(splitter, GridLength.Auto);
                    if (Orientation == Orientation.Horizontal)
                    {
                        splitter.Width = 4;
                    }
                    else
                    {
                        splitter.Height = 4;
                    }
                    Children.Add(splitter);
                }
                AddCell(children[i], new GridLength(1, GridUnitType.Star));
            }
        }

        /// <summary>
        /// Adds a column (Horizontal) or row (Vertical) of the given size and places the element in it.
        /// </summary>
        private void AddCell(UIElement element, GridLength length)
        {
            if (Orientation == Orientation.Horizontal)
            {
                ColumnDefinitions.Add(new ColumnDefinition() { Width = length });
                SetColumn(element, ColumnDefinitions.Count - 1);
            }
            else
            {
                RowDefinitions.Add(new RowDefinition() { Height = length });
                SetRow(element, RowDefinitions.Count - 1);
            }
        }
    }

    /// <summary>
    /// A pane of documents, shown as tabs.
    /// </summary>
    public class LayoutDocumentPane : TabControl
    {
    }

    /// <summary>
    /// A pane of tool windows, shown as tabs.
    /// </summary>
    public class LayoutAnchorablePane : TabControl
    {
    }

    /// <summary>
    /// A document: a tab whose header is its title.
    /// </summary>
    public class LayoutDocument : TabItem
    {
        /// <summary>
        /// Whether the user may close it (kept for the layout; the stand-in has no close button).
        /// </summary>
        public bool CanClose { get; set; } = true;

        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }
    }

    /// <summary>
    /// A tool window: a tab whose header is its title.
    /// </summary>
    public class LayoutAnchorable : TabItem
    {
        /// <summary>
        /// Whether the user may close it (kept for the layout; the stand-in has no close button).
        /// </summary>
        public bool CanClose { get; set; } = true;

        /// <summary>
        /// Whether the user may hide it (kept for the layout; the stand-in has no hide button).
        /// </summary>
        public bool CanHide { get; set; } = true;

        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }
    }
}
