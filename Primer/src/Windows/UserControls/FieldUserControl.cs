/*
 * Shows a field as two of the project's Label controls: a caption at the top left and a value
 * label anchored to the top right. Both are public fields created when the control is constructed,
 * so callers set their text directly.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Primer.Windows.Controls.Labels;


namespace Primer.Windows.UserControls
{
    public class FieldUserControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Caption label, which starts with the text "Change me" until a caller replaces it.
        /// </summary>
        public Primer.Windows.Controls.Labels.Label labelControl = new Primer.Windows.Controls.Labels.Label();
        /// <summary>
        /// Value label placed at the right, with its right edge kept in place when the control is
        /// resized.
        /// </summary>
        public Primer.Windows.Controls.Labels.Label textControl = new Primer.Windows.Controls.Labels.Label();

        public FieldUserControl()
        {
            // Sets the control's scaling and its 211 by 95 size before the two labels are
            // positioned inside it.
            InitializeComponent();

            this.SuspendLayout();
            //
            // Label
            //
            this.labelControl.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left));
            this.labelControl.AutoSize = true;
            this.labelControl.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelControl.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl.Location = new System.Drawing.Point(3, 29);
            this.labelControl.Name = "entityLabel";
            this.labelControl.NotificationsEnabled = true;
            this.labelControl.Size = new System.Drawing.Size(63, 13);
            this.labelControl.TabIndex = 0;
            this.labelControl.Text = "Change me";
            //
            // TextBox
            //
            this.textControl.Location = new System.Drawing.Point(75, 13);
            this.textControl.Name = "textBox1";
            this.textControl.NotificationsEnabled = true;
            this.textControl.Size = new System.Drawing.Size(75, 21);
            this.textControl.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));

            this.Controls.Add(this.labelControl);
            this.Controls.Add(this.textControl);

            // Layout stays suspended while both labels are added, and PerformLayout then applies
            // their anchors in one pass.
            ResumeLayout(false);
            PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FieldUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FieldUserControl";
            this.Size = new System.Drawing.Size(211, 95);
            this.ResumeLayout(false);

        }
    }
}
