// Stand-in for the browser engine that Mono's System.Windows.Forms.WebBrowser loads by the name
// mono-webkit (MONO_BROWSER_ENGINE=webkit). It renders no HTML: it shows a page's text without its
// tags, entities decoded, a line per <br> and per paragraph, division, list item or heading, in
// the browser control's font, and scrolls it with the arrow and page keys. Pages are files
// (file://) or text handed to it; about:blank is empty.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private const int TextMargin = 4;
        private Control _control;
        private readonly Page _page;
        private string _text = "";
        private int _offset;

        public WebBrowser()
        {
            _page = new Page(this);
        }

        public bool Load(IntPtr handle, int width, int height)
        {
            _control = Control.FromHandle(handle);
            if (_control == null) return false;
            _control.Paint += OnPaint;
            _control.PreviewKeyDown += OnPreviewKeyDown;
            _control.KeyDown += OnKeyDown;
            return true;
        }

        internal string Url { get; private set; } = "about:blank";

        /// <summary>Shows the page's text from its top.</summary>
        private void Show(string html)
        {
            _text = ToText(html ?? "");
            _offset = 0;
            if (_control != null) _control.Invalidate();
        }

        /// <summary>The page's text: tags dropped (head, script and style with their content), entities decoded.</summary>
        private static string ToText(string html)
        {
            string text = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\b[^>]*>|</(p|div|li|h[1-6])\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = Regex.Replace(WebUtility.HtmlDecode(text), @" *\n *", "\n");
            return text.Trim(' ');
        }

        /// <summary>Loads a page as an engine does: LoadStarted, the page shown, then LoadFinished.</summary>
        internal void Open(string url, string html)
        {
            Url = url;
            if (LoadStarted != null) LoadStarted(this, new LoadStartedEventArgs(url, ""));
            Show(html);
            if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(url));
        }

        public void Go(string url)
        {
            Uri uri = new Uri(url);
            // Only file URLs are read; any other URL opens an empty page in this stub, where a
            // browser engine would fetch it.
            Open(url, uri.IsFile ? File.ReadAllText(uri.LocalPath) : "");
        }

        public void Go(string url, LoadFlags flags)
        {
            // The load flags are ignored in this stub.
            Go(url);
        }

        /// <summary>The width the text wraps to, inside the margins.</summary>
        private int TextWidth
        {
            get { return Math.Max(1, _control.ClientSize.Width - 2 * TextMargin); }
        }

        private int TextHeight(Graphics g)
        {
            return (int)Math.Ceiling(g.MeasureString(_text, _control.Font, TextWidth).Height);
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            var area = new RectangleF(TextMargin, TextMargin - _offset, TextWidth, TextHeight(e.Graphics) + TextMargin);
            using (var brush = new SolidBrush(_control.ForeColor))
            {
                e.Graphics.DrawString(_text, _control.Font, brush, area);
            }
        }

        private void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // The scroll keys are the page's, not the form's to move the focus with.
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown) e.IsInputKey = true;
        }

        /// <summary>Up and Down scroll a line, PageUp and PageDown a page.</summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            int line = _control.Font.Height, page = Math.Max(line, _control.ClientSize.Height - line);
            int step;
            switch (e.KeyCode)
            {
                case Keys.Up: step = -line; break;
                case Keys.Down: step = line; break;
                case Keys.PageUp: step = -page; break;
                case Keys.PageDown: step = page; break;
                default: return;
            }
            int max;
            using (Graphics g = _control.CreateGraphics())
            {
                max = Math.Max(0, TextHeight(g) + 2 * TextMargin - _control.ClientSize.Height);
            }
            _offset = Math.Max(0, Math.Min(max, _offset + step));
            _control.Invalidate();
            e.Handled = true;
        }

        public void Resize(int width, int height)
        {
            if (_control != null) _control.Invalidate();
        }

        public void Render(byte[] data)
        {
            Show(Encoding.UTF8.GetString(data));
        }

        public void Render(string html)
        {
            Show(html);
        }

        public void Render(string html, string uri, string contentType)
        {
            // The uri and the content type are ignored in this stub.
            Show(html);
        }

        public IDocument Document
        {
            get { return _page; }
        }

        public INavigation Navigation
        {
            get { return this; }
        }

        public bool Initialized
        {
            get { return _control != null; }
        }

        public void Shutdown() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        /// <summary>
        /// Scripts are not run in this stub, unlike in a browser engine.
        /// </summary>
        public void ExecuteScript(string script) { }
        public IWindow Window { get { return null; } }
        public bool Offline { get; set; }

        /// <summary>
        /// No history is kept in this stub: going back or forward always fails and reloading does
        /// nothing.
        /// </summary>
        public bool Back() { return false; }
        public bool Forward() { return false; }
        public void Home() { }
        public void Reload() { }
        public void Reload(ReloadOption option) { }
        public void Stop() { }
        public void Go(int index) { }
        public void Go(int index, bool relative) { }
        public bool CanGoBack { get { return false; } }
        public bool CanGoForward { get { return false; } }
        public int HistoryCount { get { return 0; } }

        /// <summary>
        /// Of these events, only LoadStarted and LoadFinished are ever raised in this stub.
        /// </summary>
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseClick;
        public event NodeEventHandler MouseDoubleClick;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;
    }
}
