// Stand-in for the maker's touch framework (Dravator.Framework.Windows.Forms): the builders that
// show a form modally with its data and hand its result back, the stack of the forms shown, and
// the confirmation box.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Lanlavik.Windows.Forms;

namespace Dravator.Framework.Windows.Forms
{
    /// <summary>The forms shown by the builders, the top one last.</summary>
    public class ActiveFormsStack
    {
        private static readonly ActiveFormsStack _instance = new ActiveFormsStack();
        private readonly Stack<Form> _formsStack = new Stack<Form>();

        public static ActiveFormsStack Instance
        {
            get { return _instance; }
        }

        public Stack<Form> FormsStack
        {
            get { return _formsStack; }
        }

        public void SetForeGroundParentWindow(Form form)
        {
            if (form != null && !form.IsDisposed)
            {
                form.Activate();
                form.BringToFront();
            }
        }
    }

    /// <summary>The last result each builder handed back.</summary>
    public class BuilderManager
    {
        public object SignalResult { get; internal set; }
    }

    public class BuilderCollection
    {
        private static readonly BuilderCollection _instance = new BuilderCollection();
        private readonly Dictionary<Type, BuilderManager> _managers = new Dictionary<Type, BuilderManager>();

        public static BuilderCollection Instance
        {
            get { return _instance; }
        }

        public BuilderManager GetBuilderManager(Type builderType)
        {
            BuilderManager manager;
            return _managers.TryGetValue(builderType, out manager) ? manager : null;
        }

        internal void SetResult(Type builderType, object result)
        {
            BuilderManager manager = GetBuilderManager(builderType);
            if (manager == null)
            {
                manager = new BuilderManager();
                _managers.Add(builderType, manager);
            }
            manager.SignalResult = result;
        }
    }

    /// <summary>
    /// Shows a form of its type: creates it and its window, pushes it on ActiveFormsStack, raises
    /// the form's BuilderChannel.Signal with the data, shows it modally (BuilderChannel.Closing may
    /// cancel the close), hands BuilderChannel.Result back and pops the form.
    /// </summary>
    public abstract class BuilderTypeWithActiveFormsStack
    {
        private readonly Type _formType;

        protected BuilderTypeWithActiveFormsStack(Type formType)
        {
            _formType = formType;
        }

        protected abstract BuilderTypeWithActiveFormsStack GetInternalInstance();

        public DialogResult ShowDialog(object data)
        {
            object result;
            return ShowDialog(data, out result);
        }

        public DialogResult ShowDialog(object data, out object result)
        {
            Stack<Form> stack = ActiveFormsStack.Instance.FormsStack;
            Form owner = stack.Count > 0 ? stack.Peek() : null;
            var form = (Form)Activator.CreateInstance(_formType, true);
            try
            {
                BuilderChannel channel = BuilderChannel.GetChannel(form);
                form.FormClosing += (s, e) =>
                {
                    if (channel != null && !channel.RaiseClosing())
                    {
                        e.Cancel = true;
                    }
                };
                stack.Push(form);
                // A built form has its window before its signal, so that work the signal starts on
                // another thread reaches the form through Invoke.
                IntPtr handle = form.Handle;
                if (channel != null)
                {
                    channel.RaiseSignal(data);
                }
                DialogResult dialogResult = (owner != null && !owner.IsDisposed && owner.Visible) ? form.ShowDialog(owner) : form.ShowDialog();
                result = channel != null ? channel.Result : null;
                BuilderCollection.Instance.SetResult(GetType(), result);
                return dialogResult;
            }
            finally
            {
                if (stack.Count > 0 && stack.Peek() == form)
                {
                    stack.Pop();
                }
                form.Dispose();
            }
        }

        /// <summary>Nothing is kept between two dialogs.</summary>
        public void Clear()
        {
        }
    }

    /// <summary>The confirmation box: a title, a message and a bar of OK, Yes/No or Yes/No/Cancel buttons.</summary>
    [BuilderRegister]
    public class fConfirm : Form, ICriticalClosingForm
    {
        public enum ResultBarType
        {
            None,
            OK,
            YesNo,
            YESNO = YesNo,
            YesNoCancel,
        }

        public class fConfirmParam
        {
            public fConfirmParam(ResultBarType buttons, string caption, string text, DialogResult defaultResult, double size)
            {
                Buttons = buttons;
                Caption = caption;
                Text = text;
                DefaultResult = defaultResult;
                Size = size;
            }

            /// <summary>A box that runs work(workArg) once shown and closes with okResult or koResult.</summary>
            public fConfirmParam(ResultBarType buttons, string caption, string text, DialogResult defaultResult,
                Func<object, bool> work, object workArg, DialogResult okResult, DialogResult koResult, bool a, bool b)
                : this(buttons, caption, text, defaultResult, 60)
            {
                Work = work;
                WorkArg = workArg;
                OkResult = okResult;
                KoResult = koResult;
            }

            public ResultBarType Buttons { get; private set; }
            public string Caption { get; private set; }
            public string Text { get; private set; }
            public DialogResult DefaultResult { get; private set; }
            public double Size { get; private set; }
            public Func<object, bool> Work { get; private set; }
            public object WorkArg { get; private set; }
            public DialogResult OkResult { get; private set; }
            public DialogResult KoResult { get; private set; }
        }

        private readonly BuilderChannel _channel;
        private readonly BigTitleBar _titleBar;
        private readonly Label _message;
        private readonly FlowLayoutPanel _bar;
        private fConfirmParam _param;

        private fConfirm()
        {
            FormBorderStyle = FormBorderStyle.None;
            BackColor = Color.White;
            ShowInTaskbar = false;
            _titleBar = new BigTitleBar { Dock = DockStyle.Top };
            _message = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Tahoma", 16) };
            _bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 80, FlowDirection = FlowDirection.LeftToRight, Padding = new Padding(6) };
            Controls.Add(_message);
            Controls.Add(_bar);
            Controls.Add(_titleBar);
            _channel = new BuilderChannel { Owner = this };
            _channel.Signal += Channel_Signal;
        }

        private void Channel_Signal(object sender, BuilderChannelEventArgs e)
        {
            _param = (fConfirmParam)e.Data;
            _titleBar.Text = _param.Caption ?? "";
            _titleBar.Visible = !string.IsNullOrEmpty(_param.Caption);
            _message.Text = _param.Text ?? "";
            ControlsSizeHelper.MakeFormPercentFullScreen(this, _param.Size > 0 ? _param.Size : 60);
            _bar.Controls.Clear();
            switch (_param.Buttons)
            {
                case ResultBarType.OK:
                    AddButton("OK", DialogResult.OK);
                    break;
                case ResultBarType.YesNo:
                    AddButton("Oui", DialogResult.Yes);
                    AddButton("Non", DialogResult.No);
                    break;
                case ResultBarType.YesNoCancel:
                    AddButton("Oui", DialogResult.Yes);
                    AddButton("Non", DialogResult.No);
                    AddButton("Annuler", DialogResult.Cancel);
                    break;
            }
            _bar.Visible = _bar.Controls.Count > 0;
            int width = _bar.Controls.Count == 0 ? 0 : _bar.Controls[0].Width * _bar.Controls.Count + 12 * _bar.Controls.Count;
            _bar.Padding = new Padding(Math.Max(6, (Width - width) / 2), 6, 6, 6);
        }

        private void AddButton(string caption, DialogResult result)
        {
            var button = new BigButton(null, null, null, null, BigControlBase.VisibleElementsEnum.Info) { Size = new Size(150, 60), Margin = new Padding(6) };
            button.InfoControl.Text = caption;
            button.InfoControl.Font = new Font("Tahoma", 16, FontStyle.Bold);
            button.Click += (s, e) => DialogResult = result;
            _bar.Controls.Add(button);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_param != null && _param.Work != null)
            {
                Refresh();
                bool done;
                try
                {
                    done = _param.Work(_param.WorkArg);
                }
                catch (Exception)
                {
                    done = false;
                }
                DialogResult = done ? _param.OkResult : _param.KoResult;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.None && _param != null)
            {
                DialogResult = _param.DefaultResult;
            }
            base.OnFormClosing(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(Color.FromArgb(57, 52, 206), 3))
            {
                e.Graphics.DrawRectangle(pen, 1, 1, Width - 3, Height - 3);
            }
        }

        public void CloseCritically()
        {
            DialogResult = _param != null ? _param.DefaultResult : DialogResult.Abort;
        }
    }

    public class fConfirmBuilder : BuilderTypeWithActiveFormsStack
    {
        private static fConfirmBuilder _instance;

        private fConfirmBuilder()
            : base(typeof(fConfirm))
        {
        }

        public static fConfirmBuilder Instance
        {
            get { return _instance ?? (_instance = new fConfirmBuilder()); }
        }

        protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            return _instance;
        }
    }
}
