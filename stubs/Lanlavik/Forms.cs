// Stand-in for the maker's Lanlavik.Windows.Forms: the builder channel that a builder-managed form
// carries, the on-screen keyboard manager, the input validator and the group box.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Lanlavik.Windows.Forms
{
    public delegate void BuilderChannelEventHandler(object sender, BuilderChannelEventArgs e);

    public class BuilderChannelEventArgs : EventArgs
    {
        public BuilderChannelEventArgs(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }
    }

    /// <summary>Marks a form that a builder shows.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BuilderRegisterAttribute : Attribute
    {
    }

    /// <summary>
    /// The form's side of a builder: the builder raises Signal with its data before showing the
    /// form, Closing when the form closes (a handler may cancel), and reads Result afterwards.
    /// </summary>
    public class BuilderChannel : Component
    {
        private static readonly Dictionary<Form, BuilderChannel> _channels = new Dictionary<Form, BuilderChannel>();
        private Form _owner;

        public event BuilderChannelEventHandler Signal;

        public event CancelEventHandler Closing;

        public object Result { get; set; }

        public Form Owner
        {
            get { return _owner; }
            set
            {
                if (_owner != null) _channels.Remove(_owner);
                _owner = value;
                if (_owner != null)
                {
                    _channels[_owner] = this;
                    _owner.Disposed += (s, e) => _channels.Remove((Form)s);
                }
            }
        }

        /// <summary>The channel whose owner is the form, or null.</summary>
        public static BuilderChannel GetChannel(Form form)
        {
            BuilderChannel channel;
            return _channels.TryGetValue(form, out channel) ? channel : null;
        }

        public void RaiseSignal(object data)
        {
            Result = null;
            if (Signal != null) Signal(this, new BuilderChannelEventArgs(data));
        }

        public bool RaiseClosing()
        {
            var e = new CancelEventArgs();
            if (Closing != null) Closing(this, e);
            return !e.Cancel;
        }
    }

    public enum ValidatedTypeEnum
    {
        /// <summary>A number, under the numeric rules set on the control.</summary>
        Default,
        /// <summary>Free text, aligned left; only the pattern applies.</summary>
        VT_AlignedLeft,
    }

    /// <summary>
    /// Holds the rules set on each text box while the user types: a text that breaks them is
    /// refused and the previous text comes back.
    /// </summary>
    public class Validator
    {
        private class Rules
        {
            public bool Active;
            public bool AllowNegative = true;
            public int DecimalMaxLength = -1;
            public int IntegerMaxLength = -1;
            public double? Max;
            public double? Min;
            public string Pattern;
            public ValidatedTypeEnum Type;
            public string LastValid = "";
        }

        private readonly Dictionary<Control, Rules> _rules = new Dictionary<Control, Rules>();

        private Rules Get(Control control)
        {
            Rules rules;
            if (!_rules.TryGetValue(control, out rules))
            {
                rules = new Rules { LastValid = control.Text ?? "" };
                _rules.Add(control, rules);
                control.TextChanged += OnTextChanged;
            }
            return rules;
        }

        public void SetActive(Control control, bool active) { Get(control).Active = active; }
        public void SetAllowNegative(Control control, bool allow) { Get(control).AllowNegative = allow; }
        public void SetDecimalMaxLength(Control control, int length) { Get(control).DecimalMaxLength = length; }
        public void SetIntegerMaxLength(Control control, int length) { Get(control).IntegerMaxLength = length; }
        public void SetNumericMaxValue(Control control, double value) { Get(control).Max = value; }
        public void SetNumericMinValue(Control control, double value) { Get(control).Min = value; }
        public void SetRegularExpression(Control control, string regex) { Get(control).Pattern = regex; }
        public void SetShowSeconds(Control control, bool show) { Get(control); }
        public void SetValidatedType(Control control, ValidatedTypeEnum type) { Get(control).Type = type; }

        /// <summary>True when the text keeps the control's rules.</summary>
        public bool IsValid(Control control, string text)
        {
            Rules rules = Get(control);
            text = text ?? "";
            if (!rules.Active || text.Length == 0)
            {
                return true;
            }
            if (!string.IsNullOrEmpty(rules.Pattern) && !Regex.IsMatch(text, rules.Pattern))
            {
                return false;
            }
            if (rules.Type == ValidatedTypeEnum.VT_AlignedLeft)
            {
                return true;
            }
            var m = Regex.Match(text, @"^(-?)(\d*)(?:[.,](\d*))?$");
            if (!m.Success || (m.Groups[1].Length > 0 && !rules.AllowNegative))
            {
                return false;
            }
            if (rules.IntegerMaxLength >= 0 && m.Groups[2].Length > rules.IntegerMaxLength)
            {
                return false;
            }
            if (m.Groups[3].Success && (rules.DecimalMaxLength == 0 || (rules.DecimalMaxLength > 0 && m.Groups[3].Length > rules.DecimalMaxLength)))
            {
                return false;
            }
            double value;
            if (double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                if (rules.Max.HasValue && value > rules.Max.Value) return false;
                if (rules.Min.HasValue && value < rules.Min.Value && rules.Min.Value <= 0) return false;
            }
            return true;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            var control = (Control)sender;
            Rules rules = Get(control);
            if (IsValid(control, control.Text))
            {
                rules.LastValid = control.Text ?? "";
                return;
            }
            control.Text = rules.LastValid;
            var box = control as TextBox;
            if (box != null) box.SelectionStart = box.TextLength;
        }
    }

    /// <summary>
    /// Stands for the box's on-screen keyboard, a device: it records the controls it serves, their
    /// captions and validator; typing comes from the keyboard.
    /// </summary>
    public class BigLargeKeyboardManager
    {
        private readonly Dictionary<Control, string> _captions = new Dictionary<Control, string>();
        private readonly HashSet<Control> _active = new HashSet<Control>();

        public static string AlphaKeyboardType { get; set; }

        public static void CloseBigLargeKeyboardPrematurely()
        {
        }

        public Validator Validator { get; set; }

        public bool IsSelectedTextOnOpen { get; set; }

        public void SetActive(Control control, bool active)
        {
            if (active) _active.Add(control); else _active.Remove(control);
        }

        public bool IsActive(Control control)
        {
            return _active.Contains(control);
        }

        public void SetCaption(Control control, string caption)
        {
            _captions[control] = caption;
        }

        public string GetCaption(Control control)
        {
            string caption;
            return _captions.TryGetValue(control, out caption) ? caption : null;
        }
    }

    /// <summary>A panel with a one-colour border and its Text as caption.</summary>
    public class GroupBox : Panel
    {
        private Color _borderSingleColor = Color.Black;

        public GroupBox()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public Color BorderSingleColor
        {
            get { return _borderSingleColor; }
            set { _borderSingleColor = value; Invalidate(); }
        }

        [Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int top = Font.Height / 2;
            using (var pen = new Pen(_borderSingleColor))
            {
                e.Graphics.DrawRectangle(pen, 0, top, Width - 1, Height - top - 1);
            }
            if (!string.IsNullOrEmpty(Text))
            {
                SizeF size = e.Graphics.MeasureString(Text, Font);
                using (var back = new SolidBrush(BackColor))
                using (var fore = new SolidBrush(ForeColor))
                {
                    e.Graphics.FillRectangle(back, 8, 0, size.Width, size.Height);
                    e.Graphics.DrawString(Text, Font, fore, 8, 0);
                }
            }
        }
    }
}
