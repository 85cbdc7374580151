// Stands in for the Fluent ribbon library (assembly Fluent), which no registry here serves: the
// ribbon window, ribbon, tabs, groups, drop-down buttons, menu items and buttons that
// AppMainWindow.xaml and its code-behind use, as plain WPF controls built on WPF's own; the looks of the
// ribbon, its groups and drop-down buttons are in Themes/Generic.xaml.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Fluent
{
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// The tabs are its items; Menu holds the application menu, shown before the tabs.
    /// </summary>
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(nameof(Menu), typeof(object), typeof(Ribbon));

        static Ribbon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(typeof(Ribbon)));
        }

        public object Menu { get => GetValue(MenuProperty); set => SetValue(MenuProperty, value); }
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

    /// <summary>
    /// Shows its items side by side above its header.
    /// </summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
        static RibbonGroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonGroupBox), new FrameworkPropertyMetadata(typeof(RibbonGroupBox)));
        }
    }

    /// <summary>
    /// Shows its header as a button that opens its items as a drop-down, closed again by a click outside it or on one
    /// of its menu items; opening or closing it raises DropDownOpened / DropDownClosed.
    /// </summary>
    public class DropDownButton : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(DropDownButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => { var button = (DropDownButton)d; ((bool)e.NewValue ? button.DropDownOpened : button.DropDownClosed)?.Invoke(button, EventArgs.Empty); }));

        static DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public DropDownButton()
        {
            AddHandler(System.Windows.Controls.MenuItem.ClickEvent, new RoutedEventHandler((s, e) => IsDropDownOpen = false));
        }

        public event EventHandler DropDownOpened;
        public event EventHandler DropDownClosed;

        public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }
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
