/*
 * Turns the text box contents into a QR code or a Code 39 barcode, shows each in its own Image
 * control, and lets the user save either one as a PNG file. Text goes from txtMsg through
 * GenQrCodeImg or Button_Click_ONECode into a ZXing BarcodeWriter, and BitmapToBitmapImage
 * converts the resulting System.Drawing bitmap into a frozen WPF image. Blank input, CJK
 * ideographs and encoder exceptions all go to Button_Click_Clean, which empties the text and both
 * images. The constructor hooks assembly resolution so that assemblies the runtime cannot find can
 * be loaded from byte arrays in the project resources.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Input;
using ZXing;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using ListBox = System.Windows.Controls.ListBox;
using System.Drawing;

namespace qrcode
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Keeps only the simple name: "zxing, Version=..., Culture=neutral" becomes "zxing",
            // and a bare "foo.dll" becomes "foo".
            var name = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name.Replace(".dll", "");
            // Resource entry names cannot contain dots, so "ZXing.Presentation" is looked up as
            // "ZXing_Presentation".
            name = name.Replace(".", "_");
            // 出现资源文件名称名字与真正程序集的名称相同的情况
            if (name.EndsWith("_resources"))
                return null;
            // The table is looked up in this assembly under the window's namespace, so it resolves
            // to qrcode.Properties.Resources.
            var rm = new ResourceManager(GetType().Namespace + ".Properties.Resources", Assembly.GetExecutingAssembly());
            // The resource entry holds the raw assembly bytes; if no entry matches, GetObject
            // gives null and null is returned, so resolution fails quietly.
            var bytes = (byte[])rm.GetObject(name);
            return bytes == null ? null : Assembly.Load(bytes);
        }

        public MainWindow()
        {
            // The handler is attached before InitializeComponent, so any assembly load that fails
            // while the window is built, or later, falls back to the resources.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            InitializeComponent();
        }

        //生成二维码
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GenQrCodeImg();
        }
        private void Button_Click_ONECode(object sender, RoutedEventArgs e)
        {
            String txt = txtMsg.Text;
            // Only an empty string or one single space counts as blank; two spaces go on to be
            // encoded.
            if (txt == "" || txt == " ")
            {
                Button_Click_Clean(null, null);
                return;
            }
            for (int i = 0; i < txt.Length; i++)
            {
                // 0x4E00 to 0x9FBB lies in the CJK Unified Ideographs block, so input such as
                // "abc中" clears the window instead of being encoded.
                if (txt[i] >= 0x4e00 && txt[i] <= 0x9FBB)
                {
                    Button_Click_Clean(null, null);
                    return;
                }
            }
            imageQR.Source = null;
            imageQR_Bar.Source = null;
            try
            {
                // This asks for a 512 by 180 pixel barcode, and the result is shown only in
                // imageQR_Bar.
                GetBarcodeBitmap(txt, 512, 180);
            }
            catch (ArgumentException)
            {
                // The writer takes only ASCII, at most 80 characters once lower case and symbols
                // are spelled out; any other input clears like CJK text.
                Button_Click_Clean(null, null);
            }

        }
        public  void GetBarcodeBitmap(string barcodeContent, int barcodeWidth, int barcodeHeight)
        {
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_39,
            };
           // These options replace the writer's defaults entirely and leave a 2-pixel margin
           // around the bars.
           ZXing.Common.EncodingOptions opt = new ZXing.Common.EncodingOptions();
            opt.Width = barcodeWidth;
            opt.Height = barcodeHeight;
            opt.Margin = 2;
            writer.Options = opt;
            System.Drawing.Bitmap bitmap = writer.Write(barcodeContent);
            imageQR_Bar.Source = BitmapToBitmapImage(bitmap);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Clipboard.GetText returns an empty string when there is no text, and GenQrCodeImg
            // then treats that as blank input and clears.
            txtMsg.Text = System.Windows.Clipboard.GetText();
            GenQrCodeImg();
        }
        //生成二维码图片
        private void GenQrCodeImg()
        {
            var msg = txtMsg.Text;
            if (msg == "" || msg == " ")
            {
                Button_Click_Clean(null, null);
                return;
            }
            //清空信息
            imageQR.Source = null;
            imageQR_Bar.Source = null;
            try
            {
                GeneratorQR(msg);
            }
            catch (WriterException)
            {
                // Text longer than a QR code holds at error correction H clears like blank text.
                Button_Click_Clean(null, null);
            }
        }
 
        /// <summary>
        /// 生成二维图并在 UI 上显示
        /// </summary>
        /// <param name="msg"></param>
        private void GeneratorQR(string msg)
        {
            // The UTF-8 hint lets non-ASCII text, CJK included, be encoded. Level H can recover
            // about 30% of damaged codewords but holds the least data.
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions
                {
                    Hints = {
                { EncodeHintType.CHARACTER_SET, "UTF-8" },
                { EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H}
                }
                }
            };

            int size = 1024;
            writer.Options.Height = size;
            writer.Options.Width = size;
            // A 1024-pixel square with no quiet zone, so the symbol fills the whole image.
            writer.Options.Margin = 0;
            // Encode builds the module matrix, and Write renders it scaled to the requested size.
            var result = writer.Encode(msg);
            Bitmap bitmap = writer.Write(result);
            imageQR.Source = BitmapToBitmapImage(bitmap);
        }
        /// <summary>
        /// Convert Bitmap to BitmapImage
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                // Save leaves the stream at its end, so it is rewound before BitmapImage reads
                // from it.
                ms.Position = 0;

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image stays valid after the
                // using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();

                // Freezing makes the image read-only and lets other threads use it.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// 清空输入框和二维码图片
        /// </summary>
        private void Button_Click_Clean(object sender, RoutedEventArgs e)
        {
            txtMsg.Text = "";
            imageQR.Source = null;
            imageQR_Bar.Source = null;
        }

        private void cbSaveImg(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SaveFileDialog save = new SaveFileDialog();
            save.Filter = "Save Image Files (*.png, *.jpg)|*.png;*.jpg | All Files | *.*";
            save.RestoreDirectory = true;
            // ShowDialog returns a nullable bool, and only an explicit true, meaning the user
            // confirmed, leads to a write.
            bool? result = save.ShowDialog();

            if (result == true)
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // The displayed source is encoded as a single PNG frame, and FileMode.Create
                // overwrites any existing file.
                encoder.Frames.Add(BitmapFrame.Create((BitmapSource)imageQR.Source));
                using (FileStream fstream = new FileStream(save.FileName, FileMode.Create))
                {
                    encoder.Save(fstream);
                }
            }

        }
        /// <summary>
        /// Works the same as cbSaveImg but saves the barcode image from imageQR_Bar.
        /// </summary>
        private void cbSaveImgBar(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SaveFileDialog save = new SaveFileDialog();
            save.Filter = "Save Image Files (*.png, *.jpg)|*.png;*.jpg | All Files | *.*";
            save.RestoreDirectory = true;
            bool? result = save.ShowDialog();

            if (result == true)
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create((BitmapSource)imageQR_Bar.Source));
                using (FileStream fstream = new FileStream(save.FileName, FileMode.Create))
                {
                    encoder.Save(fstream);
                }
            }

        }
    }
}
