/*
 * Code-behind for a panel that shows a title, a message and a progress bar, all set by callers.
 */
using System.Windows.Controls;

namespace XbimXplorer.Controls
{
    /// <summary>
    /// Interaction logic for ModalProgress.xaml
    /// </summary>
    public partial class ModalProgress : UserControl
    {
        public ModalProgress()
        {
            InitializeComponent();
          
        }

        public void SetText(string title, string content, int? progress = null)
        {
            titleInfo.Text = title;
            textInfo.Text = content;
            // A null progress leaves the bar at its previous value, so callers can change only the
            // text.
            if (progress.HasValue)
            {
                progressBar.Value = progress.Value;
            }
        }
        public void SetProgress(int progress)
        {
            progressBar.Value = progress;
        }
    }
}
