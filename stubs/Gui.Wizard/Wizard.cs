// Stand-in for the Gui.Wizard WinForms wizard library (Wizard, WizardPage, Header, InfoContainer,
// InfoPage, PageEventArgs), which is not served here. Only the members the callers use: a wizard
// shows one page of its Pages at a time above Back / Next / Cancel buttons. Next raises the page's
// CloseFromNext (a handler may redirect by setting e.Page), then the new page's ShowFromNext; Next
// on a finish page closes the form; Cancel raises CloseFromCancel and closes the form unless
// cancelled.
namespace Gui.Wizard
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public delegate void PageEventHandler(object sender, PageEventArgs e);

    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(WizardPage page)
        {
            this.Page = page;
        }

        /// <summary>The page the wizard moves to; set it to show another page instead.</summary>
        public WizardPage Page { get; set; }
    }

    public class PageCollection : Collection<WizardPage>
    {
        public void AddRange(WizardPage[] pages)
        {
            foreach (WizardPage page in pages)
            {
                this.Add(page);
            }
        }
    }

    public class WizardPage : Panel
    {
        public event PageEventHandler CloseFromNext;

        public event EventHandler ShowFromNext;

        /// <summary>On a finish page, Next reads "Finish" and closes the form.</summary>
        public bool IsFinishPage { get; set; }

        internal void OnCloseFromNext(PageEventArgs e)
        {
            if (this.CloseFromNext != null)
            {
                this.CloseFromNext(this, e);
            }
        }

        internal void OnShowFromNext(object sender)
        {
            if (this.ShowFromNext != null)
            {
                this.ShowFromNext(sender, EventArgs.Empty);
            }
        }
    }

    public class Wizard : UserControl
    {
        private const string NextText = "&Next >";
        private const string FinishText = "&Finish";
        private readonly Panel buttonPanel = new Panel();
        private readonly System.Collections.Generic.Stack<WizardPage> history = new System.Collections.Generic.Stack<WizardPage>();
        private WizardPage activePage;

        public Wizard()
        {
            this.Pages = new PageCollection();
            this.BtnBack = new Button { Text = "< &Back" };
            this.BtnNext = new Button { Text = NextText };
            this.BtnCancel = new Button { Text = "Cancel" };
            this.BtnBack.Click += (s, e) => this.Back();
            this.BtnNext.Click += (s, e) => this.Next();
            this.BtnCancel.Click += (s, e) => this.Cancel();

            this.buttonPanel.Dock = DockStyle.Bottom;
            this.buttonPanel.Height = 48;
            this.buttonPanel.Controls.Add(new Label { BorderStyle = BorderStyle.Fixed3D, Height = 2, Dock = DockStyle.Top });
            this.buttonPanel.Controls.AddRange(new Control[] { this.BtnBack, this.BtnNext, this.BtnCancel });
            this.buttonPanel.Layout += (s, e) => this.LayoutButtons();
            this.Controls.Add(this.buttonPanel);
            this.LayoutButtons();
        }

        public event CancelEventHandler CloseFromCancel;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PageCollection Pages { get; private set; }

        public Button BtnBack { get; private set; }

        public Button BtnNext { get; private set; }

        public Button BtnCancel { get; private set; }

        public WizardPage Page
        {
            get { return this.activePage; }
        }

        public bool NextEnabled
        {
            get { return this.BtnNext.Enabled; }
            set { this.BtnNext.Enabled = value; }
        }

        public bool BackEnabled
        {
            get { return this.BtnBack.Enabled; }
            set { this.BtnBack.Enabled = value; }
        }

        public bool CancelEnabled
        {
            get { return this.BtnCancel.Enabled; }
            set { this.BtnCancel.Enabled = value; }
        }

        /// <summary>Leaves the current page forward (the wizard's Next / Finish button).</summary>
        public void Next()
        {
            if (this.activePage == null)
            {
                return;
            }

            if (this.activePage.IsFinishPage)
            {
                this.CloseParent();
                return;
            }

            int index = this.Pages.IndexOf(this.activePage);
            var e = new PageEventArgs(index + 1 < this.Pages.Count ? this.Pages[index + 1] : null);
            this.activePage.OnCloseFromNext(e);
            if (e.Page == null || e.Page == this.activePage)
            {
                return;
            }

            this.history.Push(this.activePage);
            this.Activate(e.Page);
            e.Page.OnShowFromNext(this);
        }

        /// <summary>Returns to the page shown before the current one.</summary>
        public void Back()
        {
            // Going back raises no page events in this stub, whereas the library's WizardPage also
            // has CloseFromBack and ShowFromBack events that are raised on the way back.
            if (this.history.Count > 0)
            {
                this.Activate(this.history.Pop());
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.activePage == null && this.Pages.Count > 0)
            {
                this.Activate(this.Pages[0]);
                this.activePage.OnShowFromNext(this);
            }
        }

        private void Cancel()
        {
            var e = new CancelEventArgs();
            if (this.CloseFromCancel != null)
            {
                this.CloseFromCancel(this, e);
            }

            if (!e.Cancel)
            {
                this.CloseParent();
            }
        }

        private void CloseParent()
        {
            Form form = this.FindForm();
            if (form != null)
            {
                form.Close();
            }
        }

        private void Activate(WizardPage page)
        {
            foreach (Control control in this.Controls)
            {
                if (control is WizardPage && control != page)
                {
                    control.Visible = false;
                }
            }

            if (!this.Controls.Contains(page))
            {
                page.Dock = DockStyle.Fill;
                this.Controls.Add(page);
            }

            this.activePage = page;
            page.Visible = true;
            page.BringToFront();
            int index = this.Pages.IndexOf(page);
            this.BtnNext.Text = page.IsFinishPage || index == this.Pages.Count - 1 ? FinishText : NextText;
            this.BtnNext.Enabled = true;
            this.BtnBack.Enabled = this.history.Count > 0 && !page.IsFinishPage;
            this.BtnCancel.Enabled = !page.IsFinishPage;
        }

        private void LayoutButtons()
        {
            int right = this.buttonPanel.ClientSize.Width - 10;
            this.BtnCancel.Bounds = new Rectangle(right - 75, 14, 75, 23);
            this.BtnNext.Bounds = new Rectangle(right - 75 - 12 - 75, 14, 75, 23);
            this.BtnBack.Bounds = new Rectangle(right - 75 - 12 - 75 - 75, 14, 75, 23);
        }
    }

    /// <summary>The banner at the top of an inner page: title, description and an image.</summary>
    public class Header : UserControl
    {
        private readonly Label titleLabel = new Label { Location = new Point(16, 10), AutoSize = true };
        private readonly Label descriptionLabel = new Label { Location = new Point(32, 32), AutoSize = true };
        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Right, Width = 64, SizeMode = PictureBoxSizeMode.CenterImage };

        public Header()
        {
            this.Dock = DockStyle.Top;
            this.Height = 64;
            this.titleLabel.Font = new Font(this.Font, FontStyle.Bold);
            this.Controls.AddRange(new Control[] { this.picture, this.titleLabel, this.descriptionLabel, new Label { BorderStyle = BorderStyle.Fixed3D, Height = 2, Dock = DockStyle.Bottom } });
        }

        public string Title
        {
            get { return this.titleLabel.Text; }
            set { this.titleLabel.Text = value; }
        }

        public string Description
        {
            get { return this.descriptionLabel.Text; }
            set { this.descriptionLabel.Text = value; }
        }

        public Image Image
        {
            get { return this.picture.Image; }
            set { this.picture.Image = value; }
        }
    }

    /// <summary>The layout of a start or finish page: an image down the left and a large title.</summary>
    public class InfoContainer : UserControl
    {
        private readonly Label titleLabel = new Label { Location = new Point(171, 8), Size = new Size(480, 46) };
        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Left, Width = 164, SizeMode = PictureBoxSizeMode.StretchImage };

        public InfoContainer()
        {
            this.titleLabel.Font = new Font("Verdana", 12F, FontStyle.Bold);
            this.Controls.AddRange(new Control[] { this.titleLabel, this.picture });
        }

        public string PageTitle
        {
            get { return this.titleLabel.Text; }
            set { this.titleLabel.Text = value; }
        }

        public Image Image
        {
            get { return this.picture.Image; }
            set { this.picture.Image = value; }
        }
    }

    /// <summary>An InfoContainer that also shows a paragraph of text.</summary>
    public class InfoPage : InfoContainer
    {
        private readonly Label textLabel = new Label { Location = new Point(171, 60), Size = new Size(480, 300) };

        public InfoPage()
        {
            this.Controls.Add(this.textLabel);
        }

        public string PageText
        {
            get { return this.textLabel.Text; }
            set { this.textLabel.Text = value; }
        }
    }
}
