using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PhotoEditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoEditor.Tests
{
    /// <summary>
    /// Drives frmPhoto as the example builds it, with the OSS stand-in storing into a fresh folder.
    /// </summary>
    public class FormTests : IDisposable
    {
        private readonly string store = Path.Combine(Path.GetTempPath(), "photoeditor-tests-" + Guid.NewGuid().ToString("N"));

        public FormTests()
        {
            Environment.SetEnvironmentVariable("OSS_STORE", store);
        }

        public void Dispose()
        {
            if (Directory.Exists(store))
            {
                Directory.Delete(store, true);
            }
        }

        [Fact]
        public void PasteByDoubleClickStoresScaledPictureUnderPathAndUuid()
        {
            using (var form = new frmPhoto("metel/courseimg/", "pasted"))
            {
                Clipboard.SetDataObject(new DataObject(Picture(1440, 900)));
                Call(form, "picView_DoubleClick", form, EventArgs.Empty);

                Assert.Equal(new Size(720, 450), StoredSize("metel/courseimg/pasted"));
                Assert.Equal(new Size(720, 450), Get<PictureBox>(form, "picView").Image.Size);
                // The form reads the ETag that the store returns for the saved picture.
                Assert.True(form.uploadAliyun(AppDomain.CurrentDomain.BaseDirectory + @"\temp\temp.jpg"));
            }
        }

        private static Bitmap Picture(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.SteelBlue);
                g.FillEllipse(Brushes.Orange, 0, 0, width / 2, height / 2);
            }
            return bitmap;
        }

        private Size StoredSize(string key)
        {
            using (var stored = new Bitmap(Path.Combine(store, "hz-img-nar-gd", key)))
            {
                return stored.Size;
            }
        }

        private static void Call(frmPhoto form, string method, params object[] args)
        {
            typeof(frmPhoto).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private static T Get<T>(frmPhoto form, string field)
        {
            return (T)typeof(frmPhoto).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
