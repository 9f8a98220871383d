/*
 * Runs a small search window over the first table of a browser's data set: the text box and three
 * radio buttons build a LIKE row filter on one column, and the matches are stepped through forward
 * or back. Each step looks up the matching row in the browser's own table by value and moves the
 * browser there. The filtered DataView, the current match index and the window title are shared
 * state that Reset, SökNästa and SökTidigare keep in step. If a match can't be found in the
 * browser, the data set is reloaded from the browser and the search restarts at the first match;
 * if that also fails, the form closes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Primer.Windows.Forms
{
    public class SearchForm : Form
    {
        private GroupBox groupBox;
        private TextBox textBox1;
        private Label label1;
        private RadioButton BörjarMedRadioButton;
        private RadioButton InnehållerRadioButton;
        private RadioButton SlutarMedRadioButton;
        /// <summary>
        /// Holds the last filter built by Filter. When the text is empty or holds a quote, Filter
        /// returns an empty string without updating it.
        /// </summary>
        private string filter;
        private DataSet dataset;
        private string columnName;
        /// <summary>
        /// Filtered view over the first table of dataset, rebuilt each time ColumnName is set.
        /// </summary>
        private DataView dataView;
        private Primer.Windows.UserControls.Browser browser;
        private Button sökTidigareButton;
        private Button sökNästaButton;
        /// <summary>
        /// Zero-based position of the current match in dataView, or -1 before the first step.
        /// </summary>
        private int rowIndex;
        private Timer timer;

        public string ColumnName
        {
            get
            {
                return columnName;
            }
            set
            {
                columnName = value;
                // Needs dataset to be set first. The new view starts over the first table's
                // current rows and is then narrowed by the filter.
                dataView = new DataView(dataset.Tables[0], "", "", DataViewRowState.CurrentRows);
                dataView.RowFilter = Filter;
                // Also clears the current match, because indexes into the old view no longer
                // apply.
                Reset();
            }
        }

        protected string Filter
        {
            get
            {
                if (textBox1.Text.Length == 0)
                {
                    return "";
                }

                // A quote would end the string literal in the filter expression, so such text
                // clears the filter and every row shows.
                if (textBox1.Text.IndexOf('\'') > -1)
                {
                    return "";
                }

                string value = EscapeLikeValue(textBox1.Text);

                if (BörjarMedRadioButton.Checked)
                {
                    // Example: column Name and text "An" give the filter "Name Like 'An%'".
                    filter = ColumnName + " Like '" + value + "%'";
                }
                else if (InnehållerRadioButton.Checked)
                {
                    filter = ColumnName + " Like '%" + value + "%'";
                }
                else if (SlutarMedRadioButton.Checked)
                {
                    filter = ColumnName + " Like '%" + value + "'";
                }

                return filter;
            }
            set
            {
                filter = value;
            }
        }
        private Button cancelButton;
        private System.ComponentModel.IContainer components;

        public DataSet Dataset
        {
            get
            {
                return dataset;
            }
            set
            {
                dataset = value;
            }
        }

        public Primer.Windows.UserControls.Browser Browser
        {
            get
            {
                return browser;
            }
            set
            {
                browser = value;
                // Keeps Dataset pointing at the browser's data set, so ColumnName can build its
                // view from it.
                Dataset = browser.DataSet;
            }
        }

        public SearchForm()
        {
        }

        public SearchForm(Primer.Windows.UserControls.Browser browser, string columnName)
            : this()
        {
            // The controls must exist before ColumnName is set, because its setter reads the text
            // box and radio buttons through Filter and updates the title and buttons in Reset.
            this.InitializeComponent();

            Browser = browser;
            // Browser comes first because this setter builds the view from the data set that
            // Browser supplies.
            ColumnName = columnName;

            // Handlers are attached only after setup, so building the first view doesn't trigger
            // them. Typing and switching match mode both rebuild the filter and reset the
            // position.
            BörjarMedRadioButton.CheckedChanged += new EventHandler(Filter_CheckedChanged);
            InnehållerRadioButton.CheckedChanged += new EventHandler(Filter_CheckedChanged);
            SlutarMedRadioButton.CheckedChanged += new EventHandler(Filter_CheckedChanged);
            textBox1.TextChanged += new EventHandler(Filter_CheckedChanged);
            textBox1.KeyDown += new KeyEventHandler(textBox1_KeyDown);

            sökNästaButton.Click += new EventHandler(SökNästa);
            sökTidigareButton.Click += new EventHandler(SökTidigare);

            Activated += new EventHandler(SearchForm_Activated);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SlutarMedRadioButton = new System.Windows.Forms.RadioButton();
            this.InnehållerRadioButton = new System.Windows.Forms.RadioButton();
            this.BörjarMedRadioButton = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.sökTidigareButton = new System.Windows.Forms.Button();
            this.sökNästaButton = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.cancelButton);
            this.groupBox.Controls.Add(this.SlutarMedRadioButton);
            this.groupBox.Controls.Add(this.InnehållerRadioButton);
            this.groupBox.Controls.Add(this.BörjarMedRadioButton);
            this.groupBox.Controls.Add(this.label1);
            this.groupBox.Controls.Add(this.textBox1);
            this.groupBox.Controls.Add(this.sökTidigareButton);
            this.groupBox.Controls.Add(this.sökNästaButton);
            this.groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox.Location = new System.Drawing.Point(0, 0);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(290, 98);
            this.groupBox.TabIndex = 0;
            this.groupBox.TabStop = false;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(8, 2000);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(8, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // SlutarMedRadioButton
            // 
            this.SlutarMedRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.SlutarMedRadioButton.Location = new System.Drawing.Point(8, 48);
            this.SlutarMedRadioButton.Name = "SlutarMedRadioButton";
            this.SlutarMedRadioButton.Size = new System.Drawing.Size(87, 21);
            this.SlutarMedRadioButton.TabIndex = 7;
            this.SlutarMedRadioButton.Text = "&Slutar med";
            // 
            // InnehållerRadioButton
            // 
            this.InnehållerRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.InnehållerRadioButton.Location = new System.Drawing.Point(8, 32);
            this.InnehållerRadioButton.Name = "InnehållerRadioButton";
            this.InnehållerRadioButton.Size = new System.Drawing.Size(87, 20);
            this.InnehållerRadioButton.TabIndex = 6;
            this.InnehållerRadioButton.Text = "&Innehåller";
            // 
            // BörjarMedRadioButton
            // 
            this.BörjarMedRadioButton.Checked = true;
            this.BörjarMedRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.BörjarMedRadioButton.Location = new System.Drawing.Point(8, 16);
            this.BörjarMedRadioButton.Name = "BörjarMedRadioButton";
            this.BörjarMedRadioButton.Size = new System.Drawing.Size(87, 21);
            this.BörjarMedRadioButton.TabIndex = 5;
            this.BörjarMedRadioButton.TabStop = true;
            this.BörjarMedRadioButton.Text = "&Börjar med";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(104, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 20);
            this.label1.TabIndex = 3;
            this.label1.Text = "Sökvillkor";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(104, 40);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(176, 20);
            this.textBox1.TabIndex = 2;
            this.textBox1.Text = "";
            // 
            // sökTidigareButton
            // 
            this.sökTidigareButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sökTidigareButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.sökTidigareButton.Location = new System.Drawing.Point(101, 72);
            this.sökTidigareButton.Name = "sökTidigareButton";
            this.sökTidigareButton.Size = new System.Drawing.Size(87, 20);
            this.sökTidigareButton.TabIndex = 1;
            this.sökTidigareButton.Text = "<- Sök &tidigare";
            // 
            // sökNästaButton
            // 
            this.sökNästaButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sökNästaButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.sökNästaButton.Location = new System.Drawing.Point(197, 72);
            this.sökNästaButton.Name = "sökNästaButton";
            this.sökNästaButton.Size = new System.Drawing.Size(86, 20);
            this.sökNästaButton.TabIndex = 0;
            this.sökNästaButton.Text = "Sök &nästa ->";
            // 
            // timer
            // 
            this.timer.Interval = 50;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // SearchForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(290, 98);
            this.Controls.Add(this.groupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SearchForm";
            this.Text = "Sök:";
            this.TopMost = true;
            this.groupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Wraps the LIKE wildcard and bracket characters in brackets so they match literally. For
        /// example, "50%" becomes "50[%]" and "[a]" becomes "[[]a[]]".
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder builder = new StringBuilder(value.Length);

            foreach (char c in value)
            {
                if (c == '[' || c == ']' || c == '*' || c == '%')
                {
                    builder.Append('[').Append(c).Append(']');
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        private void Filter_CheckedChanged(object sender, EventArgs e)
        {
            dataView.RowFilter = Filter;
            Reset();
        }

        /// <summary>
        /// Puts the search before the first match and shows the match count in the title. "Next" is
        /// enabled only when there is at least one match.
        /// </summary>
        private void Reset()
        {
            rowIndex = -1;
            sökTidigareButton.Enabled = false;

            if (dataView.Count == 0)
            {
                Text = string.Format("Sök ({0}): Det finns inga poster.", columnName);
                sökNästaButton.Enabled = false;
                return;
            }

            Text = string.Format("Sök ({0}): [{1}]", columnName, dataView.Count);
            sökNästaButton.Enabled = true;
        }

        private void SökNästa(object sender, EventArgs e)
        {
            // At the last match nothing moves, and only the button state and the title are
            // refreshed.
            if (rowIndex < dataView.Count - 1)
            {
                rowIndex++;

                sökTidigareButton.Enabled = true;

                // The browser row wasn't found. The data set is reloaded from the browser, the
                // view is rebuilt, and after Reset sets the index to -1 the increment restarts at
                // the first match.
                if (!GetAndSetBrowserRowIndex())
                {
                    Dataset = Browser.DataSet;
                    ColumnName = ColumnName;
                    dataView.RowFilter = Filter;

                    Reset();

                    rowIndex++;

                    if (!GetAndSetBrowserRowIndex())
                    {
                        Close();
                    }
                }
            }

            if (rowIndex == dataView.Count - 1)
            {
                sökNästaButton.Enabled = false;
            }

            // The title shows the one-based position. For example, rowIndex 2 of 5 matches gives
            // "[3/5]".
            this.Text = string.Format("Sök ({0}): [{1}/{2}]", columnName, rowIndex + 1, dataView.Count);
        }

        private void SökTidigare(object sender, EventArgs e)
        {
            if (rowIndex > 0)
            {
                rowIndex--;

                sökNästaButton.Enabled = true;

                // On failure the search restarts at the first match, as in SökNästa, and does not
                // stay near the previous position.
                if (!GetAndSetBrowserRowIndex())
                {
                    Dataset = Browser.DataSet;
                    ColumnName = ColumnName;
                    dataView.RowFilter = Filter;

                    Reset();

                    rowIndex++;

                    if (!GetAndSetBrowserRowIndex())
                    {
                        Close();
                    }
                }
            }

            if (rowIndex == 0)
            {
                sökTidigareButton.Enabled = false;
            }

            this.Text = string.Format("Sök ({0}): [{1}/{2}]", columnName, rowIndex + 1, dataView.Count);
        }

        /// <summary>
        /// Looks for a browser row whose values equal the current match and moves the browser
        /// there, so the view's table need not be the browser's. If rows are duplicated, the first
        /// equal row wins. Returns false before the first match, past the view's last row, or when
        /// no row is equal.
        /// </summary>
        private bool GetAndSetBrowserRowIndex()
        {
            if (rowIndex == -1 || rowIndex >= dataView.Count)
            {
                return false;
            }

            for (int i = 0; i < browser.DataSet.Tables[0].Rows.Count; i++)
            {
                if (IsEqual(browser.DataSet.Tables[0].Rows[i], dataView[rowIndex].Row))
                {
                    browser.RowIndex = i;
                    browser.MoveTo();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rows from different tables are equal when they have the same column count, the same
        /// column names in the same order and values equal under object.Equals. The same row
        /// instance is always equal.
        /// </summary>
        public static bool IsEqual(DataRow dr1, DataRow dr2)
        {
            if (dr1 == dr2)
            {
                return true;
            }

            if (dr1.Table.Columns.Count != dr2.Table.Columns.Count)
            {
                return false;
            }

            for (int i = 0; i < dr1.Table.Columns.Count; i++)
            {
                if (dr1.Table.Columns[i].ColumnName != dr2.Table.Columns[i].ColumnName)
                {
                    return false;
                }

                if (!object.Equals(dr1[i], dr2[i]))
                {
                    return false;
                }
            }

            return true;
        }

        private void SearchForm_Activated(object sender, EventArgs e)
        {
            this.ActiveControl = textBox1;
            textBox1.Focus();
            // After 50 ms the tick sets TopMost on and then off, which raises the form and leaves
            // it no longer topmost. The tick disables the timer, so this runs once per activation.
            timer.Enabled = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Enabled = false;
            this.TopMost = true;
            this.TopMost = false;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (dataView.Count > 0)
            {
                // Enter, Page Up, Right and Up step forward. Page Down, Left and Down step back.
                // These keys do nothing when there are no matches, and the text box still
                // receives them.
                if (
                    e.KeyValue == (int)Keys.Enter ||
                    e.KeyValue == (int)Keys.PageUp ||
                    e.KeyValue == (int)Keys.Right ||
                    e.KeyValue == (int)Keys.Up
                )
                {
                    SökNästa(sender, new EventArgs());
                    return;
                }

                if (
                    e.KeyValue == (int)Keys.PageDown ||
                    e.KeyValue == (int)Keys.Left ||
                    e.KeyValue == (int)Keys.Down
                )
                {
                    SökTidigare(sender, new EventArgs());
                    return;
                }
            }
        }
    }
}
