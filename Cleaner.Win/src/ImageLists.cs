/*
 * Holds two shared 32-bit image lists, each built once when the class is first used: one of icons
 * from embedded resources, and one holding a single error image.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cleaner.Lib.Helper;


namespace Cleaner.Win
{
    internal class ImageLists
    {
        public static ImageList Icons = BuildIconsImageList();
        public static ImageList Error = BuildErrorImageList();

        private static ImageList BuildIconsImageList()
        {
            var assembly = Assembly.GetExecutingAssembly();
            const string prefix = "Cleaner.Win.Images.Icons.";
            var buttonImageNames = assembly.GetManifestResourceNames().Where(n => n.StartsWith(prefix));
            var list = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
            // Each key is the resource name minus the prefix, so
            // "Cleaner.Win.Images.Icons.save.png" becomes "save.png" and icons can be looked up by
            // file name.
            buttonImageNames.ToDictionary(n => n.Substring(prefix.Length), n => new Bitmap(assembly.GetManifestResourceStream(n)))
                .Each(i => list.Images.Add(i.Key, i.Value));
            return list;
        }

        private static ImageList BuildErrorImageList()
        {
            return new ImageList
            {
                ColorDepth = ColorDepth.Depth32Bit,
                Images = { new Bitmap(typeof(Program), "Images.error.png") }
            };
        }

    }
}
