using System;
using System.Windows.Forms;
using Primer.Windows.Launcher;
using Primer.Windows.Launcher.Forms;
using MenuItem = Primer.Windows.Launcher.MenuItem;

namespace PrimerLauncher
{
    /// <summary>
    /// Starts the launcher shell with a page, a dockable page and a menu item of its own.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            ExampleLauncher launcher = new ExampleLauncher(args);
            LauncherBaseForm form = OpenShell(launcher);
            form.Load += delegate { AddContent(launcher.GUI); };
            System.Windows.Forms.Application.Run(form);
        }

        /// <summary>
        /// Hands the launcher to Primer and gives its GUI a main form (with the default menus).
        /// </summary>
        public static LauncherBaseForm OpenShell(ExampleLauncher launcher)
        {
            Primer.Windows.Application.Launcher = launcher;
            GUI gui = new GUI();
            gui.Init(launcher);
            launcher.GUI = gui;
            LauncherBaseForm form = new LauncherBaseForm();
            gui.Form = form;
            gui.Title = "Primer launcher example";
            return form;
        }

        /// <summary>
        /// A page, a dockable page and a Tools menu whose item writes in the page.
        /// </summary>
        private static void AddContent(IGUI gui)
        {
            TextBox notes = new TextBox();
            notes.Multiline = true;
            notes.Dock = DockStyle.Fill;
            notes.Text = "Welcome to the Primer launcher.";
            UserControl page = new UserControl();
            page.Controls.Add(notes);
            gui.Pages.Add(page, "Welcome");

            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            list.Items.AddRange(new object[] { "First task", "Second task" });
            UserControl tasks = new UserControl();
            tasks.Width = 200;
            tasks.Controls.Add(list);
            gui.DockablePages.Add(tasks, "Tasks", PageAddPositionEnum.Left, null, 0, false, true, false);

            IMenuItem tools = new MenuItem("&Tools");
            gui.Menu.Add(tools);
            gui.Menu.Add(new MenuItem("Say &hello"), tools, delegate { notes.AppendText(Environment.NewLine + "Hello."); });
        }
    }
}
