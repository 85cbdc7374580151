// Stands in for AvalonDock (xmlns http://schemas.xceed.com/wpf/xaml/avalondock), which no registry
// here serves: the docking manager and layout elements that XBimExplorerControl.xaml nests, as plain
// WPF elements built on WPF's own (panes are tab controls, anchorables and documents their tabs).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Xceed.Wpf.AvalonDock.Layout;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Layout")]

namespace Xceed.Wpf.AvalonDock
{
    /// <summary>
    /// Holds the layout root as its child.
    /// </summary>
    public class DockingManager : Decorator
    {
    }
}

namespace Xceed.Wpf.AvalonDock.Layout
{
    public class LayoutRoot : Decorator
    {
    }

    /// <summary>
    /// Lays its panes out in a row (the layout's Orientation is Horizontal): each anchorable pane takes its DockWidth,
    /// the document pane the rest.
    /// </summary>
    public class LayoutPanel : Grid
    {
        public Orientation Orientation { get; set; }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            for (var i = 0; i < Children.Count; i++)
            {
                var width = Children[i] is LayoutAnchorablePane pane ? pane.DockWidth : new GridLength(1, GridUnitType.Star);
                ColumnDefinitions.Add(new ColumnDefinition { Width = width });
                SetColumn(Children[i], i);
            }
        }
    }

    public class LayoutAnchorablePane : TabControl
    {
        public GridLength DockWidth { get; set; }
    }

    public class LayoutDocumentPane : TabControl
    {
    }

    public class LayoutContent : TabItem
    {
        public string Title { get => Header as string; set => Header = value; }

        public bool CanClose { get; set; }
    }

    public class LayoutAnchorable : LayoutContent
    {
        /// <summary>
        /// Moves the anchorable to the side (auto-hidden) or back into its pane; the stand-in has no side to move it to.
        /// </summary>
        public void ToggleAutoHide()
        {
        }
    }

    public class LayoutDocument : LayoutContent
    {
    }
}
