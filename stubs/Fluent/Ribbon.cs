// Stands in for the Fluent ribbon library (assembly Fluent), which no registry here serves: the
// ribbon window, ribbon, tabs, groups, drop-down buttons, menu items and buttons that
// AppMainWindow.xaml and its code-behind use, as plain WPF controls built on WPF's own.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// The tabs are its items; Menu holds the application menu.
    /// </summary>
    public class Ribbon : TabControl
    {
        public object Menu { get; set; }
    }

    /// <summary>
    /// Shows its groups side by side.
    /// </summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        public RibbonTabItem()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            Content = panel;
            Groups = panel.Children;
        }

        public UIElementCollection Groups { get; }
    }

    public class RibbonGroupBox : HeaderedItemsControl
    {
    }

    /// <summary>
    /// Its items are the drop-down's entries; opening or closing it raises DropDownOpened / DropDownClosed.
    /// </summary>
    public class DropDownButton : HeaderedItemsControl
    {
        private bool _isDropDownOpen;

        public event EventHandler DropDownOpened;
        public event EventHandler DropDownClosed;

        public bool IsDropDownOpen
        {
            get => _isDropDownOpen;
            set
            {
                if (_isDropDownOpen == value) return;
                _isDropDownOpen = value;
                (value ? DropDownOpened : DropDownClosed)?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }

    public class Button : System.Windows.Controls.Button
    {
        public object Header { get => Content; set => Content = value; }
    }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public object Header { get => Content; set => Content = value; }
    }
}
