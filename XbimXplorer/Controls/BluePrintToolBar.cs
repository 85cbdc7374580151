/*
 * Wraps the designer-built toolbar in a user control that starts disabled and raises one event per
 * button click, carrying a fixed string that names the action.
 */
using System;
using System.Windows.Forms;

namespace XbimXplorer.Controls
{
    public partial class BluePrintToolBar : System.Windows.Forms.UserControl
    {
        public BluePrintToolBar()
        {
            InitializeComponent();
            // The host must set Enabled to true before any button responds.
            Enabled = false;

            // Subscribers must match these exact strings.
            _expandAllButton.Click += (_, __) => OnButtonClick?.Invoke(this,"expand");
            _initialStateButton.Click += (_, __) => OnButtonClick?.Invoke(this,"intial");
            _colapseParentButton.Click += (_, __) =>  OnButtonClick?.Invoke(this,"colapse");
        }
        public event EventHandler<string> OnButtonClick;
    }

}
