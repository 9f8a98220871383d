/*
 * A base user control that docks a Browser strip along its bottom edge and routes the strip's
 * onAction event to Action, which reads the click type from BrowserClicked arguments.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
#endregion

namespace Primer.Windows.UserControls
{
    public class BrowserBaseUserControl : UserControl
    {
        public Browser browser;
        private Container components;
        protected DataSet _dsData;
        protected int _RowIndex = 0 ;

        public BrowserBaseUserControl()
        {
            // InitializeComponent creates browser, so it must run before the handler is attached;
            // otherwise browser is still null there.
            InitializeComponent();
            browser.onAction += new BrowserAction(Action);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, while the base
            // cleanup runs either way.
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            browser = new Browser();
            SuspendLayout();

            browser.Dock = DockStyle.Bottom;
            browser.Location = new Point(0, 208);
            browser.Name = "browser";
            browser.Size = new Size(320, 28);
            browser.TabIndex = 0;
            Controls.Add(browser);
            Name = "BrowerBaseUserControl";
            Size = new Size(320, 236);
            ResumeLayout(false);
        }

        public void Action(object Sender, EventArgs e)
        {
            // An exact type comparison, so arguments of a class derived from BrowserClicked do not
            // match.
            if (e.GetType() == typeof(BrowserClicked))
            {
                switch (((BrowserClicked)e).ClickType)
                {
                    case ClickTypeEventEnum.MoveFirst:
                        break;

                    case ClickTypeEventEnum.MoveNext:
                        break;

                    case ClickTypeEventEnum.MovePrevious:
                        break;

                    case ClickTypeEventEnum.MoveLast:
                        break;

                    case ClickTypeEventEnum.NewPost:
                        break;
                }
            }
        }
        public void olle()
        { 
        }
    }
}
