using System;
using System.Drawing;
using System.Windows.Forms;
using Phrases = Primer.Common.Globalization.Language.Phrases;

namespace Primer.Windows.Launcher.Forms
{
    /// <summary>
    /// The launcher's About box: a picture on top (the Primer logo, or the image at ImagePath) over
    /// the name, version and company of the application and the version of Primer.
    /// </summary>
    public class AboutForm : Form
    {
        private PictureBox topPictureBox;
        private Label applicationLabel;
        private Label companyLabel;
        private Label primerLabel;
        private Button okButton;
        private string imagePath = String.Empty;

        public AboutForm()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Fills in the application information, and puts the image at ImagePath, when set, in
        /// place of the standard image.
        /// </summary>
        public virtual void Init()
        {
            Text = Phrases.Labels.MNU_ABOUT.Text().Replace("&", String.Empty) + " " + System.Windows.Forms.Application.ProductName;
            applicationLabel.Text = System.Windows.Forms.Application.ProductName + " " + System.Windows.Forms.Application.ProductVersion;
            companyLabel.Text = System.Windows.Forms.Application.CompanyName;
            primerLabel.Text = "Primer " + typeof(AboutForm).Assembly.GetName().Version;
            if (imagePath.Length > 0)
            {
                topPictureBox.Image = Image.FromFile(imagePath);
            }
        }

        /// <summary>
        /// The file of the image shown on top; empty for the standard image.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return imagePath;
            }
            set
            {
                imagePath = value;
            }
        }

        /// <summary>
        /// The picture box on top of the form.
        /// </summary>
        public PictureBox TopPictureBox
        {
            get
            {
                return topPictureBox;
            }
        }

        private void InitializeComponent()
        {
            this.topPictureBox = new PictureBox();
            this.applicationLabel = new Label();
            this.companyLabel = new Label();
            this.primerLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            //
            // topPictureBox
            //
            this.topPictureBox.Dock = DockStyle.Top;
            this.topPictureBox.Height = 90;
            this.topPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.topPictureBox.BackColor = Color.White;
            this.topPictureBox.Image = Primer.Properties.Resources.evsaVel_logo;
            //
            // labels
            //
            this.applicationLabel.SetBounds(12, 100, 336, 20);
            this.applicationLabel.Font = new Font(this.Font, FontStyle.Bold);
            this.companyLabel.SetBounds(12, 124, 336, 20);
            this.primerLabel.SetBounds(12, 148, 336, 20);
            //
            // okButton
            //
            this.okButton.Text = Phrases.Buttons.BTN_OK.Text();
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.SetBounds(273, 178, 75, 25);
            //
            // AboutForm
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new Size(360, 215);
            this.Controls.AddRange(new Control[] { this.okButton, this.primerLabel, this.companyLabel, this.applicationLabel, this.topPictureBox });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "AboutForm";
            this.ResumeLayout(false);
        }
    }
}
