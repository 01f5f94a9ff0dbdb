// Stand-in for the maker's touch framework (Dravator.Framework.Windows.Forms): sizes and places
// controls in percent of their parent or of the screen, aligns them, and lays lists of controls
// out vertically or horizontally.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Dravator.Framework.Windows.Forms
{
    public static class ControlsSizeHelper
    {
        [Flags]
        public enum MagneticAlign
        {
            None = 0,
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8,
            CenterHorizontal = 16,
            CenterHorizontally = CenterHorizontal,
            HorizontalCenter = CenterHorizontal,
            CenterVertically = 32,
            Center = CenterHorizontal | CenterVertically,
            Centered = Center,
            xyCenter = Center,
            /// <summary>A beside B on its left, centred on B's height.</summary>
            LeftMiddle = 64,
            /// <summary>A centred on B's height, where it stands.</summary>
            CenterLeftCenterRight = 128,
            /// <summary>A inside B, against its bottom right corner.</summary>
            BottomRightInsideTB = 256,
        }

        /// <summary>The screen of the box.</summary>
        public static Size ScreenSize
        {
            get { return Screen.PrimaryScreen.Bounds.Size; }
        }

        public static int GetScreenWidthPercent(double percent)
        {
            return (int)(ScreenSize.Width * percent / 100.0);
        }

        public static int GetScreenHeightPercent(double percent)
        {
            return (int)(ScreenSize.Height * percent / 100.0);
        }

        public static void MakeFullScreen(this Form form)
        {
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(Point.Empty, ScreenSize);
        }

        public static void MakeFormPercentFullScreen(Form form, double percent)
        {
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;
            var size = new Size(GetScreenWidthPercent(percent), GetScreenHeightPercent(percent));
            form.Bounds = new Rectangle((ScreenSize.Width - size.Width) / 2, (ScreenSize.Height - size.Height) / 2, size.Width, size.Height);
        }

        /// <summary>Sizes the control in percent of its parent's client area; 0 keeps that dimension.</summary>
        public static void SetPercentOfParentSize(this Control control, double widthPercent, double heightPercent)
        {
            Size parent = control.Parent != null ? control.Parent.ClientSize : ScreenSize;
            SetPercentOf(control, parent, widthPercent, heightPercent);
        }

        /// <summary>Sizes the control in percent of the screen; 0 keeps that dimension.</summary>
        public static void SetPercentOfScreenSize(this Control control, double widthPercent, double heightPercent)
        {
            SetPercentOf(control, ScreenSize, widthPercent, heightPercent);
        }

        private static void SetPercentOf(Control control, Size reference, double widthPercent, double heightPercent)
        {
            int width = widthPercent > 0 ? (int)(reference.Width * widthPercent / 100.0) : control.Width;
            int height = heightPercent > 0 ? (int)(reference.Height * heightPercent / 100.0) : control.Height;
            control.Size = new Size(width, height);
        }

        /// <summary>Places the control in its parent: against a side, or centred.</summary>
        public static void MagnetToParent(this Control control, MagneticAlign align)
        {
            Size parent = control.Parent != null ? control.Parent.ClientSize : ScreenSize;
            int x = control.Left, y = control.Top;
            if ((align & MagneticAlign.Left) != 0) x = 0;
            else if ((align & MagneticAlign.Right) != 0) x = parent.Width - control.Width;
            else if ((align & MagneticAlign.CenterHorizontal) != 0) x = (parent.Width - control.Width) / 2;
            if ((align & MagneticAlign.Top) != 0) y = 0;
            else if ((align & MagneticAlign.Bottom) != 0) y = parent.Height - control.Height;
            else if ((align & MagneticAlign.CenterVertically) != 0) y = (parent.Height - control.Height) / 2;
            control.Location = new Point(x, y);
        }

        /// <summary>
        /// Places A against B: above or below it (then aligned on its left or right edge, or
        /// centred), beside it on its left or right (then centred on its height when asked), or
        /// centred on its height where A stands.
        /// </summary>
        public static void MagnetAtoB(this Control a, Control b, MagneticAlign align)
        {
            Rectangle rb;
            if (b == a.Parent)
            {
                rb = new Rectangle(Point.Empty, b.ClientSize);
            }
            else if (b.Parent == a.Parent)
            {
                rb = b.Bounds;
            }
            else
            {
                Point pa, pb;
                GetAbsoluteLocation(a.Parent, out pa);
                GetAbsoluteLocation(b, out pb);
                rb = new Rectangle(pb.X - pa.X, pb.Y - pa.Y, b.Width, b.Height);
            }
            int x = a.Left, y = a.Top;
            if ((align & MagneticAlign.LeftMiddle) != 0)
            {
                x = rb.Left - a.Width;
                y = rb.Top + (rb.Height - a.Height) / 2;
            }
            if ((align & MagneticAlign.CenterLeftCenterRight) != 0)
            {
                y = rb.Top + (rb.Height - a.Height) / 2;
            }
            if ((align & MagneticAlign.BottomRightInsideTB) != 0)
            {
                int border = b is CurvedPanel ? ((CurvedPanel)b).BorderWidth : 0;
                x = rb.Right - a.Width - border;
                y = rb.Bottom - a.Height - border;
            }
            bool above = (align & MagneticAlign.Top) != 0, below = (align & MagneticAlign.Bottom) != 0;
            bool left = (align & MagneticAlign.Left) != 0, right = (align & MagneticAlign.Right) != 0;
            bool centered = (align & MagneticAlign.Center) != 0;
            if (above || below)
            {
                // Above or below B, against its left or right edge, or centred on it.
                y = above ? rb.Top - a.Height : rb.Bottom;
                if (left) x = rb.Left;
                else if (right) x = rb.Right - a.Width;
                else if (centered) x = rb.Left + (rb.Width - a.Width) / 2;
            }
            else if (left || right)
            {
                // Beside B, centred on its height when asked.
                x = left ? rb.Left - a.Width : rb.Right;
                if (centered) y = rb.Top + (rb.Height - a.Height) / 2;
            }
            else if (centered)
            {
                // On B's row where A stands (a label beside its box), centred on B's height.
                y = rb.Top + (rb.Height - a.Height) / 2;
            }
            a.Location = new Point(x, y);
        }

        /// <summary>Gives the control the height of its text, wrapped to its width.</summary>
        public static void AutoHeight(Control control)
        {
            using (Graphics g = control.CreateGraphics())
            {
                SizeF size = g.MeasureString(string.IsNullOrEmpty(control.Text) ? "A" : control.Text, control.Font, Math.Max(1, control.Width));
                control.Height = (int)Math.Ceiling(size.Height) + 2;
            }
        }

        /// <summary>The control's location in its form's client area.</summary>
        public static void GetAbsoluteLocation(Control control, out Point location)
        {
            location = Point.Empty;
            for (Control c = control; c != null && !(c is Form); c = c.Parent)
            {
                location.Offset(c.Location);
            }
        }

        /// <summary>Moves the control to the given location in its form's client area.</summary>
        public static void SetAbsoluteLocation(Control control, Point location)
        {
            Point parent;
            GetAbsoluteLocation(control.Parent, out parent);
            control.Location = new Point(location.X - parent.X, location.Y - parent.Y);
        }

        /// <summary>
        /// Lays the controls out from top to bottom over their parent's height: a control at 0
        /// keeps its height, one between 0 and 100 takes that percent of the parent's height, and
        /// those at 100 share what the others leave; margin is the gap between two controls.
        /// </summary>
        public static void LayoutVertically(this List<Control> controls, List<double> percents, int margin = 0)
        {
            Layout(controls, percents, margin, true);
        }

        public static void LayoutHorizontally(this List<Control> controls, List<double> percents, int margin = 0)
        {
            Layout(controls, percents, margin, false);
        }

        /// <summary>
        /// Lays the controls out from a spec such as "7.5, *": a number is a percent of the
        /// parent's height, 0 keeps the control's height, * shares the rest; each control then
        /// takes percentOfParent percent of the parent's width (0 keeps its width), centred.
        /// </summary>
        public static void LayoutVertically(this List<Control> controls, string spec, int percentOfParent)
        {
            Layout(controls, spec, percentOfParent, true);
        }

        public static void LayoutHorizontally(this List<Control> controls, string spec, int percentOfParent)
        {
            Layout(controls, spec, percentOfParent, false);
        }

        private static Size ParentSize(List<Control> controls)
        {
            Control parent = controls.Select(c => c.Parent).FirstOrDefault(p => p != null);
            return parent != null ? parent.ClientSize : ScreenSize;
        }

        private static void Layout(List<Control> controls, List<double> weights, int margin, bool vertical)
        {
            if (controls.Count == 0) return;
            Size parent = ParentSize(controls);
            int total = vertical ? parent.Height : parent.Width;
            var sizes = new int?[controls.Count];
            int fixedSize = 0;
            double weightSum = 0;
            for (int i = 0; i < controls.Count; i++)
            {
                double weight = i < weights.Count ? weights[i] : 0;
                if (weight >= 100) { weightSum += weight; continue; }
                sizes[i] = weight <= 0 ? (vertical ? controls[i].Height : controls[i].Width) : (int)(total * weight / 100.0);
                fixedSize += sizes[i].Value;
            }
            int free = Math.Max(0, total - fixedSize - margin * (controls.Count - 1));
            int position = 0;
            for (int i = 0; i < controls.Count; i++)
            {
                int size = sizes[i] ?? (int)(free * weights[i] / weightSum);
                if (vertical) controls[i].Bounds = new Rectangle(controls[i].Left, position, controls[i].Width, size);
                else controls[i].Bounds = new Rectangle(position, controls[i].Top, size, controls[i].Height);
                position += size + margin;
            }
        }

        private static void Layout(List<Control> controls, string spec, int percentOfParent, bool vertical)
        {
            if (controls.Count == 0) return;
            Size parent = ParentSize(controls);
            string[] parts = (spec ?? "").Split(',');
            int total = vertical ? parent.Height : parent.Width;
            int cross = vertical ? parent.Width : parent.Height;
            var sizes = new int?[controls.Count];
            int used = 0, stars = 0;
            for (int i = 0; i < controls.Count; i++)
            {
                string part = i < parts.Length ? parts[i].Trim() : "*";
                double percent;
                if (part == "*")
                {
                    stars++;
                    continue;
                }
                double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out percent);
                int size = percent <= 0 ? (vertical ? controls[i].Height : controls[i].Width) : (int)(total * percent / 100.0);
                sizes[i] = size;
                used += size;
            }
            int star = stars == 0 ? 0 : Math.Max(0, total - used) / stars;
            int position = 0;
            for (int i = 0; i < controls.Count; i++)
            {
                int size = sizes[i] ?? star;
                int crossSize = percentOfParent > 0 ? (int)(cross * percentOfParent / 100.0) : (vertical ? controls[i].Width : controls[i].Height);
                int crossPosition = (cross - crossSize) / 2;
                controls[i].Bounds = vertical
                    ? new Rectangle(crossPosition, position, crossSize, size)
                    : new Rectangle(position, crossPosition, size, crossSize);
                position += size;
            }
        }
    }
}
