/*
 * Joins image files side by side or top to bottom into one new bitmap, optionally saves it as PNG,
 * and returns it; the caller owns and disposes it. Each file is read twice: once to size the
 * canvas and again to draw each image at its offset. All sizes are multiplied by scale factors
 * read from PrimaryScreen, which stay 1.0 if that read throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace RenveLix.Tools
{
    public class PicHelper
    {
        /// <summary>
        /// 拼接多张图片
        /// </summary>
        /// <param name="fileNames">图片的绝对路径</param>
        /// <param name="toPath">保存文件的绝对路径</param>
        /// <param name="mergeType">图片拼接的方式</param>
        /// <returns></returns>
        public static Bitmap CombineImages(List<string> fileNames, string toPath = null, ImageMergeOrientation mergeType = ImageMergeOrientation.Horizontal)
        {
            try
            {
                var dpiX = 1.0;
                var dpiY = 1.0;
                try
                {
                    dpiX = PrimaryScreen.DipScaleX;
                    dpiY = PrimaryScreen.DipScaleY;
                }
                catch 
                {
                }
                
                var toName = toPath;
                // The files are opened once here and released after the sizes are read.
                var files = fileNames.Select(f => Image.FromFile(f)).ToList();
                // Horizontal adds the widths and takes the tallest height; vertical does the
                // reverse. Images of 100x50 and 200x80 joined horizontally with a scale of 1.25
                // give 300 by 80, then 375 by 100. An empty list throws here, because Max has no
                // elements.
                int width = mergeType == ImageMergeOrientation.Horizontal ? files.Sum(img => img.Width) : files.Max(img => img.Width);
                int height = mergeType == ImageMergeOrientation.Vertical ? files.Sum(img => img.Height) : files.Max(img => img.Height);
                files.ForEach(img => img.Dispose());
                width = (int)(width * dpiX);
                height = (int)(height * dpiY);
                Bitmap outImg = new Bitmap(width, height);
                Graphics g = Graphics.FromImage(outImg);
                SolidBrush sb = new SolidBrush(Color.FromArgb(0, 0, 0, 0));
                // Alpha 0 makes the whole canvas transparent, so any area a shorter or narrower
                // image leaves uncovered stays transparent in the PNG.
                g.FillRectangle(sb, new Rectangle(0, 0, width, height));

                int x = width;
                int y = height;
                int count = 0;
                foreach (var f in fileNames)
                {
                    Image img = Image.FromFile(f);
                    // The first image sets the running offset to its own scaled size; each later
                    // one is drawn at the running x or y, which then grows by that image's scaled
                    // size.
                    if (count == 0)
                    {
                        g.DrawImage(img, new Point(0, 0));
                        count++;
                        x = (int)(img.Width * dpiX);
                        y = (int)(img.Height * dpiY);
                    }
                    else
                    {
                        switch (mergeType)
                        {
                            case ImageMergeOrientation.Horizontal:
                                g.DrawImage(img, new Point(x, 0));
                                x += (int)(img.Width * dpiX);
                                break;
                            case ImageMergeOrientation.Vertical:
                                g.DrawImage(img, new Point(0, y));
                                y += (int)(img.Height * dpiY);
                                break;
                            // Any other orientation fails only at the second image; a one-file
                            // list with such a value returns a canvas sized by the largest width
                            // and height.
                            default:
                                throw new ArgumentOutOfRangeException("图片拼接方式不正确");
                        }
                    }
                    img.Dispose();
                }
                g.Dispose();
                // With toPath null, the bitmap is only returned, not saved.
                if (toName != null)
                {
                    outImg.Save(toName, ImageFormat.Png);
                }
                return outImg;
            }
            catch
            {
                throw;
            }
        }
    }
}
