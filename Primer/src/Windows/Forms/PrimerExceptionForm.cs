/*
 * Shows an error dialog. Init puts the message in the label and fills a hidden, read-only details
 * box with the exception dump, and writes to the log unless LogErrorInForm was set false first.
 * The details button switches the form between two fixed heights. The mail and print buttons both
 * send the label text, a blank line and the details. Printing keeps its position in linesToPrint
 * and printedLines across PrintPage calls, so one job can span several pages.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Primer.Common;
using Primer.Exceptions;
using Phrases = Primer.Common.Globalization.Language.Phrases;

namespace Primer.Windows.Forms
{
    /// <summary>
    /// Shows an error message with OK, and on demand the exception's details (its chain of inner
    /// exceptions and stack traces), which can also be mailed or printed.
    /// </summary>
    public class PrimerExceptionForm : Form
    {
        /// <summary>
        /// Size with the details hidden; ExceptionMethods.ShowError restores the form to it.
        /// </summary>
        private const int COLLAPSED_WIDTH = 422;
        /// <summary>
        /// Tall enough for the icon, the message and the button row, which ends at y 81.
        /// </summary>
        private const int COLLAPSED_HEIGHT = 120;
        /// <summary>
        /// Leaves 280 pixels (420 - 140) of height for the details box.
        /// </summary>
        private const int EXPANDED_HEIGHT = 420;

        private PictureBox iconPictureBox;
        private Label messageLabel;
        private Button okButton;
        private Button detailsButton;
        private Button mailButton;
        private Button printButton;
        private TextBox detailsTextBox;
        private bool logErrorInForm = true;
        /// <summary>
        /// Lines of the details not yet printed while a print job runs.
        /// </summary>
        private string[] linesToPrint;
        /// <summary>
        /// Index of the next line to print; set to 0 before each print job.
        /// </summary>
        private int printedLines;

        public PrimerExceptionForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When true, Init also writes the error to the log.
        /// </summary>
        public bool LogErrorInForm
        {
            get { return logErrorInForm; }
            set { logErrorInForm = value; }
        }

        /// <summary>
        /// Shows the message (the exception's own message when none is given) and fills the
        /// details with the exception's dump; the details start hidden.
        /// </summary>
        public void Init(string message, Exception ex)
        {
            if (string.IsNullOrEmpty(message) && ex != null)
            {
                message = ex.Message;
            }
            messageLabel.Text = message;
            // Without an exception the details repeat the message, so mail and print still carry
            // text.
            detailsTextBox.Text = ex != null ? ExceptionMethods.DumpExceptionInfo(ex) : message;
            ShowDetails(false);
            if (logErrorInForm)
            {
                Log.Error(message, ex);
            }
        }

        private void InitializeComponent()
        {
            iconPictureBox = new PictureBox();
            messageLabel = new Label();
            okButton = new Button();
            detailsButton = new Button();
            mailButton = new Button();
            printButton = new Button();
            detailsTextBox = new TextBox();
            SuspendLayout();

            iconPictureBox.Name = "iconPictureBox";
            iconPictureBox.Location = new Point(12, 12);
            iconPictureBox.Size = new Size(32, 32);
            iconPictureBox.Image = SystemIcons.Error.ToBitmap();

            messageLabel.Name = "messageLabel";
            messageLabel.Location = new Point(56, 12);
            messageLabel.Size = new Size(COLLAPSED_WIDTH - 76, 42);
            messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            okButton.Name = "okButton";
            okButton.Text = Phrases.Buttons.BTN_OK.Text();
            okButton.DialogResult = DialogResult.OK;
            detailsButton.Name = "detailsButton";
            detailsButton.Text = Phrases.Buttons.BTN_DETAILS.Text();
            detailsButton.Click += new EventHandler(detailsButton_Click);
            mailButton.Name = "mailButton";
            mailButton.Text = Phrases.Buttons.BTN_MAIL.Text();
            mailButton.Click += new EventHandler(mailButton_Click);
            printButton.Name = "printButton";
            printButton.Text = Phrases.Buttons.BTN_PRINT.Text();
            printButton.Click += new EventHandler(printButton_Click);
            Button[] buttons = new Button[] { okButton, detailsButton, mailButton, printButton };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Location = new Point(56 + i * 81, 58);
                buttons[i].Size = new Size(75, 23);
            }

            detailsTextBox.Name = "detailsTextBox";
            detailsTextBox.Location = new Point(12, 90);
            detailsTextBox.Size = new Size(COLLAPSED_WIDTH - 32, EXPANDED_HEIGHT - 140);
            detailsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            detailsTextBox.Multiline = true;
            detailsTextBox.ReadOnly = true;
            detailsTextBox.ScrollBars = ScrollBars.Both;
            detailsTextBox.WordWrap = false;
            detailsTextBox.Visible = false;

            Text = Phrases.Exceptions.EXCEPTION_CAPTION.Text();
            Name = "PrimerExceptionForm";
            AcceptButton = okButton;
            CancelButton = okButton;
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(COLLAPSED_WIDTH, COLLAPSED_HEIGHT);
            Controls.AddRange(new Control[] { iconPictureBox, messageLabel, okButton, detailsButton, mailButton, printButton, detailsTextBox });
            ResumeLayout(false);
        }

        /// <summary>
        /// Only the height changes, so a width the user has dragged is kept.
        /// </summary>
        private void ShowDetails(bool show)
        {
            detailsTextBox.Visible = show;
            Height = show ? EXPANDED_HEIGHT : COLLAPSED_HEIGHT;
        }

        private void detailsButton_Click(object sender, EventArgs e)
        {
            ShowDetails(!detailsTextBox.Visible);
        }

        /// <summary>
        /// Opens a new mail in the user's mail program with the caption as subject and the
        /// message and details as body.
        /// </summary>
        private void mailButton_Click(object sender, EventArgs e)
        {
            string body = messageLabel.Text + Environment.NewLine + Environment.NewLine + detailsTextBox.Text;
            // Escaping keeps '&', '?' and line breaks in the caption or details from ending the
            // subject or body early.
            System.Diagnostics.Process.Start("mailto:?subject=" + Uri.EscapeDataString(Text) + "&body=" + Uri.EscapeDataString(body));
        }

        /// <summary>
        /// Prints the message and the details on the printer the user picks.
        /// </summary>
        private void printButton_Click(object sender, EventArgs e)
        {
            using (PrintDocument document = new PrintDocument())
            using (PrintDialog dialog = new PrintDialog())
            {
                document.DocumentName = Text;
                document.PrintPage += new PrintPageEventHandler(document_PrintPage);
                dialog.Document = document;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Filled only after the user confirms the dialog, so a cancelled dialog prints
                    // nothing.
                    linesToPrint = (messageLabel.Text + Environment.NewLine + Environment.NewLine + detailsTextBox.Text).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    printedLines = 0;
                    document.Print();
                }
            }
        }

        private void document_PrintPage(object sender, PrintPageEventArgs e)
        {
            float lineHeight = Font.GetHeight(e.Graphics);
            float y = e.MarginBounds.Top;
            // A line is drawn only if it fits wholly above the bottom margin. For example, with a
            // line height of 15 and a margin height of 900, 60 lines fit on a page, so 130 lines
            // print as 60, 60 and 10.
            while (printedLines < linesToPrint.Length && y + lineHeight <= e.MarginBounds.Bottom)
            {
                e.Graphics.DrawString(linesToPrint[printedLines], Font, Brushes.Black, e.MarginBounds.Left, y);
                y += lineHeight;
                printedLines++;
            }
            // PrintPage is raised again while lines remain, and it resumes from printedLines.
            e.HasMorePages = printedLines < linesToPrint.Length;
        }
    }
}
