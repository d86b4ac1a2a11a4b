// Stand-in for Aspose.Words (a paid document renderer, not to be used here): the members the template
// library's preview image calls. The licence always refuses, so the preview stays behind its licence check.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Png = 101,
    }

    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The licence is not valid.");
        }
    }

    /// <summary>
    /// A plain stand-in for the renderer: it checks that the file is there and saves a blank page image.
    /// </summary>
    public class Document
    {
        private readonly string _fileName;

        public Document(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("The document was not found.", fileName);
            }
            _fileName = fileName;
        }

        public void Save(string fileName, Saving.ImageSaveOptions saveOptions)
        {
            // A4 at 96 dpi, blank.
            using (var bitmap = new Bitmap(794, 1123))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                }
                bitmap.Save(fileName, ImageFormat.Png);
            }
        }
    }
}

namespace Aspose.Words.Saving
{
    public class ImageSaveOptions
    {
        public ImageSaveOptions(SaveFormat saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; private set; }

        public int PageIndex { get; set; }

        public int PageCount { get; set; }
    }
}
