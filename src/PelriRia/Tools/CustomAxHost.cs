using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelriRia.Tools
{
    /// <summary>
    /// Reaches AxHost's protected conversion of an image to an OLE picture; never created.
    /// </summary>
    public class CustomAxHost : AxHost
    {
        private CustomAxHost() : base(String.Empty)
        {
        }

        public static stdole.IPictureDisp GetIPictureDispFromImage(Image image)
        {
            return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
        }
    }
}
