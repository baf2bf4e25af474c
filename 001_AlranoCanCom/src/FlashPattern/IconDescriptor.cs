/*
 * Holds a bitmap image and a name together as a plain mutable pair, with no checks on either
 * value.
 */
using System.Drawing;

namespace Alrano.CanCom.FlashPattern {
    public class IconDescriptor {
        public System.Drawing.Bitmap Bitmap {
            get;
            set;
        }
        public string Name {
            get;
            set;
        }
    }
}
