// Stands in for AvalonDock (xmlns http://schemas.xceed.com/wpf/xaml/avalondock), which no registry
// here serves: the docking manager and layout elements that XbimXplorerControl.xaml nests, as plain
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
    /// Lays its panes out in a row or a column, as Orientation says.
    /// </summary>
    public class LayoutPanel : StackPanel
    {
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
