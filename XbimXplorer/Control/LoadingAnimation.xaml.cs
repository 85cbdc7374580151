using System.Windows.Controls;

namespace XbimXplorer.Control
{
    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml: a spinning ring shown while the BIM engine works.
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }
    }
}
