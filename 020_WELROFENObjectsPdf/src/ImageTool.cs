namespace WELROFEN.Objects.Pdf {
    using System.Drawing;
    using System.IO;

    public static class ImageTool {
        /// <summary>The image in the stream, or null when there is no stream.</summary>
        public static Image ImageFromStream(Stream stream) {
            return stream == null ? null : Image.FromStream(stream);
        }
    }
}
