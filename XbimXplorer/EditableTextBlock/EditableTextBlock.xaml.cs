/*
 * Switches between showing the text and editing it. A double click fills and shows the box, and
 * every way out of editing goes through EndEdit, which commits only a changed value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace XbimXplorer.EditableTextBlock
{
    /// <summary>
    /// Text that, unless IsReadOnly, turns into a text box on double click. Enter or leaving the
    /// box keeps the typed text and raises TextEditedEvent (bubbling); Escape drops it.
    /// </summary>
    public partial class EditableTextBlock : UserControl
    {
        /// <summary>
        /// Any change to Text, whether from code or after an edit, is copied straight to the shown
        /// block; the default is the empty string.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock),
            new PropertyMetadata("", (d, e) => ((EditableTextBlock)d).textBlock.Text = (string)e.NewValue));

        /// <summary>
        /// Read-only by default, so editing must be turned on explicitly.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(EditableTextBlock),
            new PropertyMetadata(true));

        public static readonly RoutedEvent TextEditedEvent = EventManager.RegisterRoutedEvent("TextEdited", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditableTextBlock));

        public EditableTextBlock()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Requiring ClickCount 2 keeps a single click from opening the box.
            if (IsReadOnly || e.ClickCount != 2) return;
            textBox.Text = Text;
            textBox.Visibility = Visibility.Visible;
            textBox.Focus();
            textBox.SelectAll();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                EndEdit(true);
            else if (e.Key == Key.Escape)
                EndEdit(false);
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            EndEdit(true);
        }

        private void EndEdit(bool keep)
        {
            // Once the box is hidden, later calls do nothing, so Enter followed by a LostFocus
            // commits and raises the event only once.
            if (textBox.Visibility != Visibility.Visible) return;
            textBox.Visibility = Visibility.Collapsed;
            // An unchanged text ends the edit without setting Text or raising TextEdited.
            if (!keep || textBox.Text == Text) return;
            Text = textBox.Text;
            RaiseEvent(new RoutedEventArgs(TextEditedEvent));
        }
    }
}
