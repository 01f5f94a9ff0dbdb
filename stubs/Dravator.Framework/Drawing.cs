// Stand-in for the maker's Dravator.Framework.Drawing: the application's images. No image ships
// with the program here, so a missing one is a blank (transparent) placeholder.
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Dravator.Framework.Drawing
{
    public interface IDrawable
    {
        void DrawCenter(Graphics g, Rectangle rect);

        int GetWidth();
    }

    internal static class Drawables
    {
        /// <summary>Draws the enabled image, or the disabled one (the enabled one when there is none), centred.</summary>
        public static void DrawForState(Graphics g, Rectangle rect, bool enabled, IDrawable enabledImage, IDrawable disabledImage)
        {
            IDrawable image = enabled ? enabledImage : (disabledImage ?? enabledImage);
            if (image != null) image.DrawCenter(g, rect);
        }
    }

    public class AlphaImage : IDrawable
    {
        private static readonly Size PlaceholderSize = new Size(48, 48);
        private readonly Image _image;

        private AlphaImage(Image image)
        {
            _image = image;
        }

        public Size Size
        {
            get { return _image != null ? _image.Size : PlaceholderSize; }
        }

        /// <summary>
        /// The image named so among the program's embedded resources, or in its Images folder;
        /// a blank placeholder when there is none.
        /// </summary>
        public static AlphaImage GetAlphaImageFromApplicationResource(string resourceName)
        {
            Assembly program = Assembly.GetEntryAssembly();
            if (program != null)
            {
                string name = program.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + resourceName));
                if (name != null)
                {
                    using (Stream stream = program.GetManifestResourceStream(name))
                    {
                        return new AlphaImage(new Bitmap(stream));
                    }
                }
                string file = Path.Combine(Path.Combine(Path.GetDirectoryName(program.Location), "Images"), resourceName);
                if (File.Exists(file))
                {
                    return new AlphaImage(new Bitmap(file));
                }
            }
            return new AlphaImage(null);
        }

        public void DrawCenter(Graphics g, Rectangle rect)
        {
            if (_image == null)
            {
                return;
            }
            int width = System.Math.Min(_image.Width, rect.Width);
            int height = System.Math.Min(_image.Height, rect.Height);
            g.DrawImage(_image, rect.X + (rect.Width - width) / 2, rect.Y + (rect.Height - height) / 2, width, height);
        }

        public int GetWidth()
        {
            return Size.Width;
        }
    }
}
