using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Zalvavio.WinForms
{
    /// <summary>
    /// Small modeless message window: an image, a primary and a secondary text and up to two
    /// buttons. The primary button opens the log folder (_defaultLogPath), the secondary one
    /// closes the window. A button with empty text is hidden.
    /// </summary>
    public class CustomWindow : Form
    {
        public string _defaultLogPath = "";

        private readonly PictureBox _image = new PictureBox();
        private readonly Label _primaryText = new Label();
        private readonly Label _secundaryText = new Label();
        private readonly Button _primaryButton = new Button();
        private readonly Button _secundaryButton = new Button();

        public CustomWindow()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 130);

            _image.SetBounds(12, 12, 32, 32);
            _image.SizeMode = PictureBoxSizeMode.Zoom;
            _primaryText.SetBounds(56, 12, 292, 22);
            _primaryText.Font = new Font(Font, FontStyle.Bold);
            _secundaryText.SetBounds(56, 38, 292, 48);
            _primaryButton.SetBounds(168, 94, 86, 26);
            _secundaryButton.SetBounds(262, 94, 86, 26);

            _primaryButton.Click += (s, e) => OpenLogFolder();
            _secundaryButton.Click += (s, e) => Close();

            Controls.AddRange(new Control[] { _image, _primaryText, _secundaryText, _primaryButton, _secundaryButton });
        }

        /// <summary>
        /// Shows the window centred on the point (left, top) in screen coordinates.
        /// </summary>
        public void CreateWindow(string name, string title, int top, int left, string image, bool topMost,
            string textPrimaryText, string textSecundaryText, string textPrimaryButton, string textSecundaryButton, string logPath)
        {
            Name = name;
            Text = title;
            _primaryText.Text = textPrimaryText;
            _secundaryText.Text = textSecundaryText;
            _defaultLogPath = logPath;
            SelectImage(image);
            InsertButtons(textPrimaryButton, textSecundaryButton);
            TopMost = topMost;

            Location = new Point(left - Width / 2, top - Height / 2);
            Show();
        }

        /// <summary>
        /// As the other overload, but centred on center and owned by the form holding parent,
        /// when one is given.
        /// </summary>
        public void CreateWindow(Point center, string name, string title, int top, int left, string image, bool topMost,
            string textPrimaryText, string textSecundaryText, string textPrimaryButton, string textSecundaryButton, string logPath, Control parent)
        {
            Owner = parent?.FindForm();
            CreateWindow(name, title, center.Y, center.X, image, topMost, textPrimaryText, textSecundaryText, textPrimaryButton, textSecundaryButton, logPath);
        }

        public bool WindowOpenByName(string name)
        {
            return Application.OpenForms.OfType<CustomWindow>().Any(w => w.Name == name && w.Visible);
        }

        public void AlterSecundaryText(string text)
        {
            if (!IsDisposed)
                _secundaryText.Text = text;
        }

        /// <summary>
        /// Shows the image resource of that name; a file extension in the name is ignored.
        /// </summary>
        public void SelectImage(string image)
        {
            if (IsDisposed || string.IsNullOrEmpty(image))
                return;
            _image.Image = XbimXplorer.Properties.Resources.ResourceManager.GetObject(Path.GetFileNameWithoutExtension(image)) as Image;
        }

        public void InsertButtons(string textPrimaryButton, string textSecundaryButton)
        {
            if (IsDisposed)
                return;
            _primaryButton.Text = textPrimaryButton;
            _primaryButton.Visible = !string.IsNullOrEmpty(textPrimaryButton);
            _secundaryButton.Text = textSecundaryButton;
            _secundaryButton.Visible = !string.IsNullOrEmpty(textSecundaryButton);
        }

        private void OpenLogFolder()
        {
            if (!string.IsNullOrEmpty(_defaultLogPath))
                Process.Start(new ProcessStartInfo(_defaultLogPath) { UseShellExecute = true });
        }
    }
}
