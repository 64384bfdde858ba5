// Stand-in for DevExpress XtraWizard: a panel that shows one page at a time, with its title and the wizard's
// buttons. It is not DevExpress code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    public enum WizardStyle { Wizard97, WizardAero }

    public enum Direction { Forward, Backward }

    public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangingEventArgs e);

    public delegate void WizardCommandButtonClickEventHandler(object sender, WizardCommandButtonClickEventArgs e);

    public class WizardPageChangingEventArgs : EventArgs
    {
        public WizardPageChangingEventArgs(BaseWizardPage page, Direction direction)
        {
            Page = page;
            Direction = direction;
        }

        public BaseWizardPage Page { get; }

        public Direction Direction { get; }
    }

    public class WizardCommandButtonClickEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class BaseWizardPage : Panel
    {
        private bool _allowNext = true;

        public bool AllowFinish { get; set; } = true;

        public bool AllowNext
        {
            get => _allowNext;
            set
            {
                _allowNext = value;
                (Parent as WizardControl)?.UpdateButtons();
            }
        }
    }

    public class WelcomeWizardPage : BaseWizardPage
    {
    }

    public class WizardPage : BaseWizardPage
    {
    }

    public class CompletionWizardPage : BaseWizardPage
    {
    }

    public class WizardControl : Panel, ISupportInitialize
    {
        private readonly Label _title = new Label { Dock = DockStyle.Top, Height = 48, Padding = new Padding(10, 0, 0, 0), TextAlign = ContentAlignment.MiddleLeft };
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
        private readonly Button _back = new Button { Text = "< Zurück" };
        private readonly Button _next = new Button { Text = "Weiter >" };
        private readonly Button _finish = new Button { Text = "Fertig stellen", AutoSize = true };
        private readonly Button _cancel = new Button { Text = "Abbrechen" };

        public WizardControl()
        {
            _title.Font = new Font(_title.Font.FontFamily, 12f, FontStyle.Bold);
            _buttons.Controls.AddRange(new Control[] { _cancel, _finish, _next, _back });
            Controls.Add(_title);
            Controls.Add(_buttons);
            _back.Click += (sender, e) => ChangePage(SelectedPageIndex - 1, Direction.Backward);
            _next.Click += (sender, e) =>
            {
                WizardCommandButtonClickEventArgs args = new WizardCommandButtonClickEventArgs();
                NextClick?.Invoke(this, args);
                if (!args.Handled)
                    SetNextPage();
            };
            _cancel.Click += (sender, e) => CancelClick?.Invoke(this, new CancelEventArgs());
            _finish.Click += (sender, e) => FinishClick?.Invoke(this, new CancelEventArgs());
        }

        public event WizardPageChangingEventHandler SelectedPageChanging;

        public event WizardCommandButtonClickEventHandler NextClick;

        public event CancelEventHandler CancelClick;

        public event CancelEventHandler FinishClick;

        public List<BaseWizardPage> Pages { get; } = new List<BaseWizardPage>();

        public WizardStyle WizardStyle { get; set; }

        public int SelectedPageIndex { get; private set; }

        public BaseWizardPage SelectedPage => Pages[SelectedPageIndex];

        /// <summary>
        /// Moves one page on.
        /// </summary>
        public void SetNextPage() => ChangePage(SelectedPageIndex + 1, Direction.Forward);

        /// <summary>
        /// Enables the buttons that the selected page allows.
        /// </summary>
        internal void UpdateButtons()
        {
            if (Pages.Count == 0)
                return;

            bool last = SelectedPageIndex == Pages.Count - 1;
            _back.Enabled = SelectedPageIndex > 0;
            _next.Visible = !last;
            _next.Enabled = SelectedPage.AllowNext;
            _finish.Visible = last;
            _finish.Enabled = SelectedPage.AllowFinish;
        }

        private void ChangePage(int index, Direction direction)
        {
            SelectedPageChanging?.Invoke(this, new WizardPageChangingEventArgs(Pages[index], direction));
            SelectedPageIndex = index;
            ShowSelectedPage();
        }

        private void ShowSelectedPage()
        {
            foreach (BaseWizardPage page in Pages)
            {
                page.Dock = DockStyle.Fill;
                page.Visible = page == SelectedPage;
            }

            SelectedPage.BringToFront();
            _title.Text = SelectedPage.Text;
            UpdateButtons();
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit() => ShowSelectedPage();
    }
}
