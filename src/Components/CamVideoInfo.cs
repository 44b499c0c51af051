using System.Drawing.Imaging;

namespace ARSS.Components
{
    public class CamVideoInfo
    {
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Bytes per row of a frame.
        /// </summary>
        public int Stride { get; set; }
        public PixelFormat VideoPixelFormat { get; set; }
    }
}
