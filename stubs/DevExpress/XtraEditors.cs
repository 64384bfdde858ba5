// Stand-in for the DevExpress WinForms editors (XtraEditors, LookAndFeel, Utils): plain System.Windows.Forms
// controls with only the members that the wizard uses. It is not DevExpress code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        /// <summary>
        /// Setting SkinName changes nothing here; in DevExpress it selects the skin the control is
        /// drawn with.
        /// </summary>
        public string SkinName { get; set; }

        public bool UseDefaultLookAndFeel { get; set; }
    }
}

namespace DevExpress.Utils
{
    public enum VertAlignment { Default, Top, Center, Bottom }

    public class TextOptions
    {
        public VertAlignment VAlignment { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
    }

    /// <summary>
    /// Appearance of a control: font, back colour and image are those of the control itself.
    /// </summary>
    public class AppearanceObject
    {
        private readonly Control _owner;

        public AppearanceObject(Control owner)
        {
            _owner = owner;
        }

        public Font Font { get => _owner.Font; set => _owner.Font = value; }

        public Color BackColor { get => _owner.BackColor; set => _owner.BackColor = value; }

        public Image Image { get => ((Label)_owner).Image; set => ((Label)_owner).Image = value; }

        public ContentAlignment ImageAlign { get => ((Label)_owner).ImageAlign; set => ((Label)_owner).ImageAlign = value; }

        public TextOptions TextOptions { get; } = new TextOptions();

        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple }

    public enum PictureSizeMode { Clip, Stretch, Zoom }

    public class EditorButton
    {
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// The settings ("Properties") of an editor; one class for all editors of the wizard.
    /// </summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private readonly Control _owner;

        public RepositoryItem(Control owner = null)
        {
            _owner = owner;
            Appearance = new AppearanceObject(owner);
        }

        public event EventHandler EditValueChanged;

        public string Name { get; set; }

        public AppearanceObject Appearance { get; }

        public bool AllowFocused { get; set; }

        public bool AutoWidth { get; set; }

        public bool ReadOnly { get; set; }

        public bool ShowTitle { get; set; }

        public Color StartColor { get; set; }

        public BorderStyles BorderStyle { get; set; }

        public PictureSizeMode SizeMode { get; set; }

        public List<EditorButton> Buttons { get; } = new List<EditorButton>();

        /// <summary>
        /// The text that the editor shows.
        /// </summary>
        public string Caption { get => _owner.Text; set => _owner.Text = value; }

        internal void RaiseEditValueChanged() => EditValueChanged?.Invoke(this, EventArgs.Empty);

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
    }
}

namespace DevExpress.XtraEditors
{
    public enum ImageAlignToText { None, LeftTop, LeftCenter }

    public class XtraForm : Form
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        /// <summary>
        /// F1 asks for help, as Windows does through WM_HELP, which Mono does not send.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData != Keys.F1)
                return base.ProcessCmdKey(ref msg, keyData);

            OnHelpRequested(new HelpEventArgs(MousePosition));
            return true;
        }
    }

    public class SimpleButton : Button
    {
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }

        public ImageAlignToText ImageAlignToText { get; set; }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties = new RepositoryItem(this);
        }

        public RepositoryItem Properties { get; }
    }

    public class HyperLinkEdit : LinkLabel
    {
        public HyperLinkEdit()
        {
            Properties = new RepositoryItem(this);
        }

        public RepositoryItem Properties { get; }
    }

    public class PictureEdit : PictureBox
    {
        public PictureEdit()
        {
            Properties = new RepositoryItem(this);
            SizeMode = PictureBoxSizeMode.Zoom;
        }

        public RepositoryItem Properties { get; }

        /// <summary>
        /// A value that is not an Image, such as a byte array, shows no picture here; DevExpress's
        /// PictureEdit also loads images from byte arrays.
        /// </summary>
        public object EditValue { get => Image; set => Image = value as Image; }
    }

    /// <summary>
    /// A read-only text box with a button for each of Properties.Buttons.
    /// </summary>
    public class ButtonEdit : UserControl
    {
        private readonly TextBox _textBox = new TextBox { Dock = DockStyle.Fill };
        private object _editValue;

        public ButtonEdit()
        {
            Properties = new RepositoryItem(this);
            Controls.Add(_textBox);
        }

        public event ButtonPressedEventHandler ButtonClick;

        public RepositoryItem Properties { get; }

        [Bindable(true)]
        public object EditValue
        {
            get => _editValue;
            set
            {
                _editValue = value;
                _textBox.Text = value?.ToString();
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // ReadOnly and Buttons are read once, when the control is created, and later changes
            // have no effect. In DevExpress, changes to the button collection update the editor.
            _textBox.ReadOnly = Properties.ReadOnly;

            foreach (EditorButton editorButton in Properties.Buttons)
            {
                Button button = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };
                button.Click += (sender, e) => ButtonClick?.Invoke(this, new ButtonPressedEventArgs(editorButton));
                Controls.Add(button);
            }
        }
    }

    /// <summary>
    /// A running progress bar with its text below; it runs while it is enabled.
    /// </summary>
    public class MarqueeProgressBarControl : UserControl
    {
        private readonly ProgressBar _bar = new ProgressBar { Dock = DockStyle.Top, Style = ProgressBarStyle.Marquee };
        private readonly Label _label = new Label { Dock = DockStyle.Fill };

        public MarqueeProgressBarControl()
        {
            Properties = new RepositoryItem(this);
            Controls.Add(_label);
            Controls.Add(_bar);
        }

        public RepositoryItem Properties { get; }

        [Bindable(true)]
        public override string Text { get => _label.Text; set => _label.Text = value; }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            _bar.Style = Enabled ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
        }
    }
}
