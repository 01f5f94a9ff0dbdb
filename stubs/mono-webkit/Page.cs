// Stand-in for the browser engine's document (see WebBrowser.cs): the page shown, which is also
// its own document element. Setting its outer HTML, as WebBrowser.DocumentText does, loads that
// text as a new page of address about:blank. Members that nothing calls are empty.
using System;
using System.IO;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    internal class Page : IDocument, IElement
    {
        private readonly WebBrowser _browser;
        private string _html = "";

        public Page(WebBrowser browser)
        {
            _browser = browser;
        }

        public string OuterHTML
        {
            get { return _html; }
            set { _html = value ?? ""; _browser.Open("about:blank", _html); }
        }

        public string Url { get { return _browser.Url; } }
        public IElement DocumentElement { get { return this; } }

        public IAttribute CreateAttribute(string name) { return null; }
        public IElement CreateElement(string tagName) { return null; }
        /// <summary>
        /// Returns null for every id, and Body and the other element lookups here are null too,
        /// whereas a document loaded in a real browser engine returns the matching element.
        /// </summary>
        public IElement GetElementById(string id) { return null; }
        public IElement GetElement(int x, int y) { return null; }
        public IElementCollection GetElementsByTagName(string id) { return null; }
        /// <summary>
        /// Write discards the text here, where a real document writes it into the page.
        /// </summary>
        public void Write(string text) { }
        public string InvokeScript(string script) { return null; }
        public IElement Active { get { return null; } }
        public string ActiveLinkColor { get; set; }
        public IElementCollection Anchors { get { return null; } }
        public IElementCollection Applets { get { return null; } }
        public string Background { get; set; }
        public string BackColor { get; set; }
        public IElement Body { get { return null; } }
        public string Charset { get; set; }
        public string Cookie { get; set; }
        public IDocumentType DocType { get { return null; } }
        public string Domain { get { return null; } }
        public string ForeColor { get; set; }
        public IElementCollection Forms { get { return null; } }
        public IElementCollection Images { get { return null; } }
        public IDOMImplementation Implementation { get { return null; } }
        public string LinkColor { get; set; }
        public IElementCollection Links { get { return null; } }
        public IStylesheetList Stylesheets { get { return null; } }
        public string Title { get; set; }
        public string VisitedLinkColor { get; set; }
        public IWindow Window { get { return null; } }
        /// <summary>
        /// This event and the node events further down are declared but never raised in this stub,
        /// while a real engine fires them on loading and on user input.
        /// </summary>
        public event EventHandler LoadStopped;

        public IElement AppendChild(IElement child) { return null; }
        public void Blur() { }
        public void Focus() { }
        public bool HasAttribute(string name) { return false; }
        public string GetAttribute(string name) { return null; }
        public void ScrollIntoView(bool alignWithTop) { }
        public void SetAttribute(string name, string value) { }
        public IElementCollection All { get { return null; } }
        public IElementCollection Children { get { return null; } }
        public int ClientWidth { get { return 0; } }
        public int ClientHeight { get { return 0; } }
        public int ScrollHeight { get { return 0; } }
        public int ScrollWidth { get { return 0; } }
        public int ScrollLeft { get; set; }
        public int ScrollTop { get; set; }
        public int OffsetHeight { get { return 0; } }
        public int OffsetWidth { get { return 0; } }
        public int OffsetLeft { get { return 0; } }
        public int OffsetTop { get { return 0; } }
        public IElement OffsetParent { get { return null; } }
        public string InnerText { get; set; }
        public string InnerHTML { get; set; }
        public string OuterText { get; set; }
        public string Style { get; set; }
        public int TabIndex { get; set; }
        public string TagName { get { return "HTML"; } }
        public bool Disabled { get; set; }
        public Stream ContentStream { get { return null; } }

        public INode InsertBefore(INode newChild, INode refChild) { return null; }
        public INode ReplaceChild(INode newChild, INode oldChild) { return null; }
        public INode RemoveChild(INode child) { return null; }
        public INode AppendChild(INode child) { return null; }
        public void FireEvent(string eventName) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
        public IAttributeCollection Attributes { get { return null; } }
        public INodeList ChildNodes { get { return null; } }
        public INode FirstChild { get { return null; } }
        public INode LastChild { get { return null; } }
        public string LocalName { get { return null; } }
        public INode Next { get { return null; } }
        public IDocument Owner { get { return this; } }
        public INode Parent { get { return null; } }
        public INode Previous { get { return null; } }
        public NodeType Type { get { return NodeType.Document; } }
        public string Value { get; set; }
        public IntPtr AccessibleObject { get { return IntPtr.Zero; } }
        public event NodeEventHandler Click;
        public event NodeEventHandler DoubleClick;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseOver;
        public event NodeEventHandler MouseUp;
        public event NodeEventHandler OnFocus;
        public event NodeEventHandler OnBlur;
    }
}
