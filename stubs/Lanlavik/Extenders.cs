// Stand-in for the maker's designer extenders (Lanlavik.Windows.Forms.Resources and .Extenders,
// Lanlavik.Progiciel.Windows.Forms and .Extenders): a control's resource id gives its text, and
// the product's named colours its back and fore colours.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Lanlavik.Windows.Forms.Extenders
{
    public class ResourceIDPropertyItem
    {
        public ResourceIDPropertyItem(Control control)
        {
            Control = control;
        }

        public Control Control { get; private set; }

        public string ResourceID { get; set; }
    }

    public class ParentFontPropertyItem
    {
        public ParentFontPropertyItem(Control control)
        {
            Control = control;
            ParentFont = true;
        }

        public Control Control { get; private set; }

        /// <summary>False keeps the control's own font instead of its parent's.</summary>
        public bool ParentFont { get; set; }
    }
}

namespace Lanlavik.Windows.Forms.Resources
{
    using Lanlavik.Windows.Forms.Extenders;

    public class LocalizedTextProvider
    {
        private readonly ArrayList _extendedCollection = new ArrayList();

        public IList ExtendedCollection
        {
            get { return _extendedCollection; }
        }

        /// <summary>Gives each control the text of its resource id.</summary>
        public void LoadResources()
        {
            foreach (object item in _extendedCollection)
            {
                var resource = item as ResourceIDPropertyItem;
                if (resource != null && !string.IsNullOrEmpty(resource.ResourceID))
                {
                    resource.Control.Text = ApplicationResources.Instance.GetString(resource.ResourceID);
                }
            }
        }
    }
}

namespace Lanlavik.Progiciel.Windows.Forms
{
    using Lanlavik.Progiciel.Windows.Forms.Extenders;
    using Lanlavik.Windows.Forms.Extenders;

    /// <summary>The product's named colours.</summary>
    public enum ColorIsa
    {
        Tool5Background,
        Tool5Foreground,
        MessageTitleFore,
    }

    public class FormManager
    {
        private readonly ArrayList _extendedCollection = new ArrayList();

        public Form Owner { get; set; }

        public IList ExtendedCollection
        {
            get { return _extendedCollection; }
        }

        public static Color GetColor(ColorIsa color)
        {
            switch (color)
            {
                case ColorIsa.Tool5Background: return Color.FromArgb(247, 247, 255);
                case ColorIsa.Tool5Foreground: return Color.FromArgb(57, 52, 206);
                default: return Color.FromArgb(206, 36, 33);
            }
        }

        /// <summary>Applies the colours and fonts of the extended controls.</summary>
        public void Initialize()
        {
            foreach (object item in _extendedCollection)
            {
                var back = item as BackColorIsaPropertyItem;
                if (back != null) back.Control.BackColor = GetColor(back.ColorIsa);
                var fore = item as ForeColorIsaPropertyItem;
                if (fore != null) fore.Control.ForeColor = GetColor(fore.ColorIsa);
                var font = item as ParentFontPropertyItem;
                if (font != null && font.ParentFont && font.Control.Parent != null) font.Control.Font = font.Control.Parent.Font;
            }
        }
    }
}

namespace Lanlavik.Progiciel.Windows.Forms.Extenders
{
    public class BackColorIsaPropertyItem
    {
        public BackColorIsaPropertyItem(Control control)
        {
            Control = control;
        }

        public Control Control { get; private set; }

        public ColorIsa ColorIsa { get; set; }
    }

    public class ForeColorIsaPropertyItem
    {
        public ForeColorIsaPropertyItem(Control control)
        {
            Control = control;
        }

        public Control Control { get; private set; }

        public ColorIsa ColorIsa { get; set; }
    }
}

namespace Lanlavik.Drawing
{
    public static class ColorHelper
    {
        /// <summary>
        /// An opaque colour from an integer laid out as blue, green, red from the high byte down
        /// (a Windows COLORREF); the callers leave the alpha byte at zero.
        /// </summary>
        public static Color FromABGR(int abgr)
        {
            return Color.FromArgb(abgr & 0xFF, (abgr >> 8) & 0xFF, (abgr >> 16) & 0xFF);
        }
    }
}

namespace Lanlavik.Win32
{
    using System;

    /// <summary>
    /// The after-sales lock code. The maker's key algorithm is not rebuilt: this stand-in gives a
    /// negative key, which the key box (no minus sign allowed) can never equal, so the gate refuses.
    /// </summary>
    public static class LockCode
    {
        public static int GetEntryKey(int code, DateTime date)
        {
            return -1;
        }
    }
}
