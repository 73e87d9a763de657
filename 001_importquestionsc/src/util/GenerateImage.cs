/*
 * Builds small PNG stamp labels by drawing white text onto background pictures, and caches them on
 * disk. getStampImagePath uses reflection on a nested anonymous object, with enum names as
 * property names, to find the background file and file-name prefix for a target type and start or
 * end status. GenerateStampImage then crops the background to fit the text and saves the result
 * under images/temp in the working directory. An existing file with the same name is returned
 * instead of being redrawn. Any failure in the lookup or drawing is rethrown as
 * GenerateImageException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using import_questions_c.exception;
using import_questions_c.question;

namespace import_questions_c.util
{
    using import_questions_c.stamp;
    using import_questions_c.window_action;

    public class GenerateImage
    {
        /// <summary>
        /// Read once when the class is first used, so both paths are fixed from then on.
        /// </summary>
        private static String currentDirectory = UdpClientHelper.udpInfoVO.currentDirectory;
        private static String SavePath = Path.Combine(currentDirectory, "images", "temp");
        /// <summary>
        /// Property names must equal the TargetType and BadgeActionStatus member names, because
        /// they are looked up by ToString(). A name without a match makes GetProperty return null,
        /// and the resulting NullReferenceException is wrapped as GenerateImageException.
        /// </summary>
        private static object StampImageBack = new
        {
            QuestionStem = new
            {
                StartBadge = new
                {
                    path = Path.Combine(currentDirectory, "stem_start_back.png"),
                    prefix = "stem_start_"
                },
                EndBadge = new
                {
                    path = Path.Combine(currentDirectory, "stem_end_back.png"),
                    prefix = "stem_end_"
                }
            },
            Answer = new
            {
                StartBadge = new
                {
                    path = Path.Combine(currentDirectory, "answer_start_back.png"),
                    prefix = "answer_start_"
                },
                EndBadge = new
                {
                    path = Path.Combine(currentDirectory, "answer_end_back.png"),
                    prefix = "answer_end_"
                }
            },
            Explanations = new
            {
                StartBadge = new
                {
                    path = Path.Combine(currentDirectory, "explanations_start_back.png"),
                    prefix = "explanations_start_"
                },
                EndBadge = new
                {
                    path = Path.Combine(currentDirectory, "explanations_end_back.png"),
                    prefix = "explanations_end_"
                }
            }
        };
        private static int defaultFontSize = 9;
        /// <summary>
        /// Minimum label width in pixels. Narrower text is centred within this width.
        /// </summary>
        private static int deflultImageWidth = 32;
        public static String getStampImagePath(TargetType type, BadgeActionStatus status, String text)
        {
            string _path = "";
            try
            {
                Type _backType = StampImageBack.GetType();
                // For example, Explanations with EndBadge resolves to explanations_end_back.png
                // with the prefix "explanations_end_".
                object _typeBack = _backType.GetProperty(type.ToString()).GetValue(StampImageBack);
                _backType = _typeBack.GetType();
                object _statusBack = _backType.GetProperty(status.ToString()).GetValue(_typeBack);
                _backType = _statusBack.GetType();
                String _backPath = (String)_backType.GetProperty("path").GetValue(_statusBack);
                String _prefix = (String)_backType.GetProperty("prefix").GetValue(_statusBack);
                _path = GenerateStampImage(_backPath, status, _prefix, text);
            }
            catch (Exception _e)
            {
                throw new GenerateImageException("generate image failed", _e);
            }
            return _path;
        }

        private static String GenerateStampImage(String stampImageBack, BadgeActionStatus status, string prefix, String text)
        {
            // The cache key is the prefix plus the text, so text "3" gives
            // explanations_start_3.png. Because an existing file is returned as is, a changed
            // background only shows up after the temp file is removed.
            String _filenImagePath = Path.Combine(SavePath, prefix + text + ".png");
            if (!Directory.Exists(SavePath))
            {
                Directory.CreateDirectory(SavePath);
            }
            if (File.Exists(_filenImagePath))
            {
                return _filenImagePath;
            }
            var _backImage = Image.FromFile(stampImageBack);
            Bitmap bitmap = new Bitmap(_backImage, _backImage.Width, _backImage.Height);
            Font font = new Font("微软雅黑", defaultFontSize);
            // The text width with the 9-point font sets the crop width and the horizontal offset
            // of the text.
            int _testTextWidth = TextRenderer.MeasureText(text, font).Width;
            int _currentX = 0;
            int _currentW = 0;
            int _currentY = 0;
            int _currentH = _backImage.Height;
            RectangleF _rectangleF = new RectangleF();
            switch (status)
            {
                // Start stamps keep the right-hand part of the background. For a 100 px background
                // and 20 px of text, the crop is x 68, width 32, with text at x (32-20)/2 = 6. For
                // 40 px of text it is x 60, width 40, with text at 0.
                case BadgeActionStatus.StartBadge:
                    if (_testTextWidth < deflultImageWidth)
                    {
                        _currentX = _backImage.Width - deflultImageWidth;
                        _currentW = deflultImageWidth;
                    }
                    else
                    {
                        _currentX = _backImage.Width - _testTextWidth;
                        _currentW = _testTextWidth;
                    }
                    _rectangleF = new RectangleF((_currentW - _testTextWidth) / 2, 0, _currentW, _currentH);
                    break;
                // End stamps keep the left-hand part from x 0, using the same width rule with the
                // text moved 4 px right. For 20 px of text the width is 32 and the text starts at
                // x 10.
                case BadgeActionStatus.EndBadge:
                    if (_testTextWidth < deflultImageWidth)
                    {
                        _currentW = deflultImageWidth;
                    }
                    else
                    {
                        _currentW = _testTextWidth;
                    }
                    _rectangleF = new RectangleF((_currentW - _testTextWidth) / 2 + 4, 0, _currentW, _currentH);
                    break;
            }
            // The crop must lie inside the background, so the background has to be at least as
            // wide as the chosen width.
            Rectangle cropArea = new Rectangle(_currentX, _currentY, _currentW, _currentH);
            Bitmap _fullBitmap = bitmap;
            // Only the cropped copy is drawn on and saved, so the full-size bitmap is disposed
            // right away.
            bitmap = _fullBitmap.Clone(cropArea, _fullBitmap.PixelFormat);
            _fullBitmap.Dispose();
            Graphics graphics = Graphics.FromImage(bitmap);
            Brush brush = new SolidBrush(Color.White);
            graphics.DrawString(text, font, brush, _rectangleF);
            bitmap.Save(_filenImagePath, ImageFormat.Png);
            graphics.Dispose();
            brush.Dispose();
            font.Dispose();
            bitmap.Dispose();
            _backImage.Dispose();
            return _filenImagePath;
        }
    }
}
