/*
 * Takes a picture from the clipboard, a local file, a dropped file or a dropped web address,
 * shrinks it to fit 720 by 720, shows it and uploads it to object storage. Every source goes
 * through resizePic, then picView, then uploadPic, which writes a temp file with savePic and sends
 * it with uploadAliyun. The stored object is named by yunPath plus uuid, both fixed in the
 * constructor. uploadSuccess is set by a successful upload or by finding a stored picture on load,
 * and it decides whether closing reports OK.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Aliyun.OpenServices.OpenStorageService;
using Guodao;
using IO = Guodao.IO;

namespace PhotoEditor
{
    public partial class frmPhoto : Form
    {
        /// <summary>
        /// Names the stored object; the constructor replaces an empty value with a new GUID.
        /// </summary>
        private string uuid = "";
        private string yunPath = "";
        /// <summary>
        /// Once set to true, no code here sets it back to false; it is read only when the form
        /// closes.
        /// </summary>
        bool uploadSuccess;

        /// <summary>
        /// When IsEmpty reports uuid as empty, a new GUID is used, and only then does an empty path
        /// become person/ plus the GUID's first two characters; for example, a GUID starting 3f
        /// gives person/3f/. A caller-supplied uuid keeps the path as given.
        /// </summary>
        public frmPhoto(string path, string uuid)
        {
            InitializeComponent();
            // Without this the picture box rejects drags, so the designer-wired DragEnter and
            // DragDrop handlers would not run.
            picView.AllowDrop = true;
            if (uuid.IsEmpty())
            {
                uuid = Guid.NewGuid().ToString();
                if (path.IsEmpty())
                {
                    path = "person/" + uuid.Substring(0, 2) + "/";

                }
            }
            this.uuid = uuid;
            yunPath = path;
        }

        //把本地文件上传到阿里云
        public bool uploadAliyun(string localPath)
        {
            tsslMsg.Text = "正在云上传";
            // Lets the status label repaint before the blocking upload holds the UI thread.
            Application.DoEvents();
            String accessKeyId = "YOUR_ACCESS_KEY_ID"; 
            String accessKeySecret = "YOUR_ACCESS_KEY_SECRET";
            String bucket = "hz-img-nar-gd";
            string objectKey = "";//文件上传绝对路径地址
            //创建上传Object的Metadata
            ObjectMetadata meta = new ObjectMetadata();
            meta.UserMetadata.Add("batchno", "user upload course image");
            //上传文件

            var client = new OssClient(accessKeyId, accessKeySecret);
            // The prefix is joined to the uuid with no separator, so yunPath must end in a slash;
            // for example, person/3f/ plus the full GUID.
            objectKey = yunPath + uuid;
            try
            {
                // A missing file throws here and ends in the catch; the using block closes the
                // file on every return.
                using (var imageFile = System.IO.File.Open(localPath, FileMode.Open))
                {
                    var result = client.PutObject(bucket, objectKey, imageFile, meta);
                    tsslMsg.Text = "完成";
                    // The status already reads done at this point; success needs a non-null result
                    // with a non-empty ETag.
                    if (result == null || string.IsNullOrEmpty(result.ETag))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (System.Exception err)
            {
                // An error while uploading shows in the status bar and counts as a failed upload.
                tsslMsg.Text = err.Message;
            }
            return false;
        }

        private void tsmiPastePic_Click(object sender, EventArgs e)
        {
            newPic();
        }

        private void newPic()
        {
            // A clipboard miss or error gives null, and resizePic returns null for null input by
            // catching the exception. The view is then cleared and nothing is uploaded.
            Bitmap bitmap = getPicFromClipboard();
            // 调整大图
            bitmap = resizePic(bitmap);
            picView.Image = bitmap;
            if (bitmap == null)
            {
                return;
            }
            uploadPic(bitmap);
        }

        /// <summary>
        /// 上传先保存到本地天间，再上传
        /// </summary>
        /// <param name="bmp"></param>
        private void uploadPic(Bitmap bmp)
        {
            // Sets uploadSuccess only when savePic returned a path and uploadAliyun returned true;
            // any failure leaves it as it was.
            if (bmp != null)
            {
                string fName = savePic(bmp);
                if (fName != "")
                {
                    if (uploadAliyun(fName))
                    {
                        uploadSuccess = true;
                    }
                }
            }

        }

        private Bitmap getPicFromClipboard()
        {
            try
            {
                System.Windows.Forms.IDataObject data = Clipboard.GetDataObject();
                System.Drawing.Image image = null;
                // A bitmap on the clipboard takes priority. A copied file list is tried only when
                // no bitmap is present, and only its first file is read.
                if (data.GetDataPresent(typeof(Bitmap)))
                {
                    image = (System.Drawing.Image)data.GetData(typeof(Bitmap));
                }
                if (image == null)
                {
                    if (data.GetDataPresent(DataFormats.FileDrop))
                    {
                        string[] files = (string[])data.GetData(DataFormats.FileDrop);
                        // The copy is returned and the loaded file is released at once.
                        using (System.Drawing.Image fileImage = System.Drawing.Image.FromFile(files[0]))
                        {
                            return new Bitmap(fileImage);
                        }
                    }
                }
                if (image != null)
                {
                    return new Bitmap(image);
                }
                else
                {
                    tsslMsg.Text = "剪切板中无图片数据信息，请重新复制图片。";
                }
            }
            catch (System.Exception error)
            {
                // Errors, including a file that can't be decoded as an image, show in a message
                // box and yield null.
                MessageBox.Show(error.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns the saved path, or an empty string after a message box shows the step that
        /// failed; uploadPic treats the empty string as failure.
        /// </summary>
        private string savePic(Bitmap bitmap)
        {

            // step records the last step reached, so the error message shows where saving stopped.
            int step = 0;
            try
            {
                // 保存图片至软件目录的temp文件夹中  
                string bitmapFile = "";
                step = 1;
                Color backColor = System.Drawing.Color.FromArgb(255, 50, 50, 50);
                step = 2;
                // Reading pixel (1,1) throws for an image less than 2 pixels wide or high, which
                // reports step 2.
                Color pixelColor = bitmap.GetPixel(1, 1);
                step = 3;

                // 在上传之前先删除本地文件，不删除文件名一样时上传到阿里云的时候覆盖不了
                if (System.IO.File.Exists(bitmapFile))
                {
                    step = 4;
                    System.IO.File.Delete(bitmapFile);
                }

                // backColor has alpha 255, so a fully opaque sample pixel saves as JPEG. Any
                // transparency there saves as PNG, which keeps the alpha channel.
                if (pixelColor.A == backColor.A)
                {
                    step = 5;
                    bitmapFile = AppDomain.CurrentDomain.BaseDirectory + @"\temp\temp.jpg";
                    IO.File.CreateFileDirectory(bitmapFile);
                    step = 6;
                    // The file names are fixed, so each save replaces the previous temp picture.
                    bitmap.Save(bitmapFile, ImageFormat.Jpeg);
                    step = 7;
                    return bitmapFile;
                }
                step = 8;
                bitmapFile = Application.StartupPath + @"\temp\temp.png";
                IO.File.CreateFileDirectory(bitmapFile);
                step = 9;
                bitmap.Save(bitmapFile, ImageFormat.Png);
                step = 10;
                return bitmapFile;


            }
            catch (Exception error)
            {
                MessageBox.Show(string.Format("出错({0}):", step) + error.Message);
            }
            return "";
        }

        /// <summary>
        /// Any failure, including null input, returns null. On success the input bitmap is
        /// disposed, so callers must use only the returned one.
        /// </summary>
        private Bitmap resizePic(Bitmap bitmap)
        {
            Bitmap resizeBitmap = null;
            try
            {
                int srcWidth = bitmap.Width;
                int srcHeigh = bitmap.Height;
                //在这里限制宽度，如果需要放大图片，忽略此条即可
                if (srcWidth > 720 || srcHeigh > 720)
                {
                    if (srcWidth > 720)
                    {
                        srcHeigh = (int)(720.0 / srcWidth * srcHeigh);
                        srcWidth = 720;
                    }
                    if (srcHeigh > 720)
                    {
                        srcWidth = (int)(720.0 / srcHeigh * srcWidth);
                        srcHeigh = 720;
                    }
                }
                // The constructor already scales the picture; drawing the source again with
                // high-quality bicubic interpolation replaces those pixels.
                resizeBitmap = new Bitmap(bitmap, srcWidth, srcHeigh);

                Graphics g = Graphics.FromImage(resizeBitmap);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.DrawImage(bitmap, new RectangleF(0, 0, srcWidth, srcHeigh),
                                    new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
                bitmap.Dispose();
                g.Dispose();
                return resizeBitmap;
            }
            catch
            {
            }
            return null;
        }

        private void picView_DoubleClick(object sender, EventArgs e)
        {
            newPic();
        }

        private void tsmiLocaPicFile_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string filePath = openFileDialog1.FileName;
                newPicFromFile(filePath);
            }
        }

        /// <summary>
        /// Loads a picture file, shrinks, shows and uploads it. A file that can't be read as a
        /// picture shows its error in the status bar.
        /// </summary>
        private void newPicFromFile(string filePath)
        {
            try
            {
                Bitmap bmp = new Bitmap(filePath, false);
                bmp = resizePic(bmp);
                // Unlike newPic, a null result from resizePic still reaches uploadPic, which
                // ignores null.
                picView.Image = bmp;
                uploadPic(bmp);
            }
            catch (System.Exception err)
            {
                tsslMsg.Text = err.Message;
            }
        }

        private void frmPhoto_DragDrop(object sender, DragEventArgs e)
        {
            picView.Focus();
            // The file and text checks are independent, so data that offers both formats goes
            // through both branches.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) //判断拖进来的是否为文件
                {
                    string[] files = (string[])e.Data.GetData(DataFormats.FileDrop); //获取拖动文件的名字
                    if ((files.Length != 0) && File.Exists(files[0]))
                    {
                        newPicFromFile(files[0]);
                    }
                }
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                string filePath = e.Data.GetData(DataFormats.Text).ToString();
                if (File.Exists(filePath))
                {
                    newPicFromFile(filePath);
                }
                else
                {
                    // Text that is neither an existing file nor an http or https address is
                    // ignored; ToLower makes the scheme test case-insensitive.
                    if (filePath.ToLower().StartsWith("http://") || filePath.ToLower().StartsWith("https://"))
                    {
                        // A failed download gives null, and resizePic passes it on as null, so the
                        // view is cleared and nothing is uploaded.
                        Bitmap bmp = GetPicFromWeb(filePath);
                        bmp = resizePic(bmp);
                        picView.Image = bmp;
                        uploadPic(bmp);
                    }
                }
            }
        }

        /// <summary>
        /// File and text drops get the Copy effect; other drags keep the default None.
        /// </summary>
        private void frmPhoto_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.Text))
                e.Effect = DragDropEffects.Copy; //拖放的效果：拷贝
        }

        private Bitmap GetPicFromWeb(String url)
        {
            try
            {
                // The whole response is read into memory before decoding; errors show in the
                // status bar and return null.
                WebClient wc = new WebClient();
                byte[] bytes = wc.DownloadData(url);
                // The stream stays open because a Bitmap built from a stream reads from it for the
                // bitmap's lifetime.
                MemoryStream ms = new MemoryStream(bytes);
                return new Bitmap(ms);
            }
            catch (System.Exception err)
            {
                tsslMsg.Text = err.Message;
            }
            return null;
        }

        private void frmPhoto_Load(object sender, EventArgs e)
        {
            // Shows the uuid and downloads the picture already stored under it from a fixed
            // address. A successful download counts as uploaded, so closing reports OK even
            // without a new upload.
            if (uuid.IsNotEmpty())
            {
                tsslID.Text = uuid;
                tsslMsg.Text = "正在下载图片";
                Bitmap bmp = GetPicFromWeb("http://img.photohost.example/metel/courseimg/" + uuid);
                picView.Image = bmp;
                tsslMsg.Text = "";
                uploadSuccess = bmp != null;
            }
        }

        private void frmPhoto_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a true uploadSuccess sets DialogResult to OK; otherwise closing leaves the
            // form's result unchanged.
            if (uploadSuccess)
            {
                this.DialogResult = DialogResult.OK;
            }

        }
    }
}
