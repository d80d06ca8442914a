/*
 * xUnit tests that drive frmPhoto through its private event handlers and fields by reflection,
 * feed it pictures by clipboard, file dialog, drag and drop or web link, and then check the size
 * of the stored file and of the shown image. Each test object gets its own store folder and names
 * it in OSS_STORE, which PutObject reads on every put. Environment variables, the clipboard and
 * the default web proxy are shared by the whole process, so the assembly turns off parallel test
 * runs. Web cases run the PhotoHost program inside this process and route requests to it through
 * the default proxy. Dispose deletes the store folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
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
        /// <summary>
        /// xUnit builds a new object for each test, so every test gets a fresh folder whose name is
        /// 32 hex digits with no hyphens.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "photoeditor-tests-" + Guid.NewGuid().ToString("N"));

        public FormTests()
        {
            // PutObject reads the variable only when it stores, so setting it here takes effect
            // for everything the form uploads in this test.
            Environment.SetEnvironmentVariable("OSS_STORE", store);
        }

        public void Dispose()
        {
            // The folder exists only if something was saved or stored, so a test that wrote
            // nothing leaves nothing to delete.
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
                // The expected 720x450 is the 1440x900 paste scaled so its longer side is 720,
                // with the ratio kept (900 × 0.5 = 450).
                Call(form, "picView_DoubleClick", form, EventArgs.Empty);

                Assert.Equal(new Size(720, 450), StoredSize("metel/courseimg/pasted"));
                Assert.Equal(new Size(720, 450), Get<PictureBox>(form, "picView").Image.Size);
                // The form reads the ETag that the store returns for the saved picture.
                Assert.True(form.uploadAliyun(AppDomain.CurrentDomain.BaseDirectory + @"\temp\temp.jpg"));
            }
        }

        [Fact]
        public void LocalFileFromContextMenuIsShownAndStored()
        {
            string file = SaveFile(Picture(900, 1800), "local.png");
            using (var form = new frmPhoto("metel/courseimg/", "local"))
            {
                var dialog = Get<OpenFileDialog>(form, "openFileDialog1");
                // The timer below accepts whatever file the dialog opens with, so the dialog is
                // pointed at the saved picture.
                dialog.InitialDirectory = store;
                dialog.FileName = file;
                // The dialog lists its folder on a thread of its own; it is accepted once that is done.
                var timer = new System.Windows.Forms.Timer { Interval = 1000 };
                // A Forms timer ticks only while messages are pumped, which the dialog's modal
                // loop does while PerformClick is still blocked inside the handler.
                timer.Tick += (sender, e) =>
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        // The first visible open form other than frmPhoto that has an accept
                        // button is taken as the dialog.
                        if (open != form && open.Visible && open.AcceptButton != null)
                        {
                            // Stopping before the click keeps a later tick from clicking a second
                            // time.
                            timer.Stop();
                            open.AcceptButton.PerformClick();
                            return;
                        }
                    }
                };
                timer.Start();
                // This call returns only after the menu handler finishes, so the timer has to be
                // running before it.
                Get<PictureBox>(form, "picView").ContextMenuStrip.Items["tsmiLocaPicFile"].PerformClick();
                timer.Dispose();

                // 900x1800 has height as its longer side, so it is fitted to 720 tall and 360
                // wide.
                Assert.Equal(new Size(360, 720), StoredSize("metel/courseimg/local"));
                Assert.Equal(new Size(360, 720), Get<PictureBox>(form, "picView").Image.Size);
            }
        }

        [Fact]
        public void DroppedFileIsShownAndStored()
        {
            string file = SaveFile(Picture(1000, 333), "dropped.jpg");
            using (var form = new frmPhoto("metel/courseimg/", "dropped"))
            {
                Assert.True(Get<PictureBox>(form, "picView").AllowDrop);
                // Copy shows that DragEnter accepted the file list; with None, Drop would have
                // skipped DragDrop.
                Assert.Equal(DragDropEffects.Copy, Drop(form, new DataObject(DataFormats.FileDrop, new[] { file })));

                // 1000x333 scaled by 0.72 gives 239.76 for the height, and the test expects it cut
                // down to 239.
                Assert.Equal(new Size(720, 239), StoredSize("metel/courseimg/dropped"));
                Assert.Equal(new Size(720, 239), Get<PictureBox>(form, "picView").Image.Size);
            }
        }

        [Fact]
        public void DroppedPathAsTextIsStored()
        {
            string file = SaveFile(Picture(640, 480), "path.png");
            using (var form = new frmPhoto("metel/courseimg/", "path"))
            {
                Assert.Equal(DragDropEffects.Copy, Drop(form, new DataObject(DataFormats.Text, file)));

                // 640x480 is already within 720 on both sides, so the expected size is unchanged.
                Assert.Equal(new Size(640, 480), StoredSize("metel/courseimg/path"));

                // A path to a file that is no picture shows its error instead of ending the dialog.
                string notes = Path.Combine(store, "notes.txt");
                File.WriteAllText(notes, "not a picture");
                Drop(form, new DataObject(DataFormats.Text, notes));
                // The test only requires that the label no longer reads 完成 after the failed drop.
                Assert.NotEqual("完成", Get<ToolStripStatusLabel>(form, "tsslMsg").Text);
            }
        }

        [Fact]
        public void FailedUploadFromMenuShowsErrorAndDoesNotCloseOk()
        {
            // A file where the store's folder should be makes the upload fail.
            string blocked = SaveFile(Picture(10, 10), "blocked");
            // Creating the bucket folder under a path that is a file makes PutObject throw.
            // Because blocked lies inside store, Dispose still removes it, and the next test's
            // constructor sets OSS_STORE again.
            Environment.SetEnvironmentVariable("OSS_STORE", blocked);
            using (var form = new frmPhoto("metel/courseimg/", "unstored"))
            {
                Clipboard.SetDataObject(new DataObject(Picture(100, 100)));
                Get<PictureBox>(form, "picView").ContextMenuStrip.Items["tsmiPastePic"].PerformClick();
                // Calling the handler directly runs the closing logic without really closing the
                // form.
                Call(form, "frmPhoto_FormClosing", form, new FormClosingEventArgs(CloseReason.UserClosing, false));

                Assert.Contains(blocked, Get<ToolStripStatusLabel>(form, "tsslMsg").Text);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void DroppedGifWithIndexedColoursIsStored()
        {
            // The GDI+ GIF encoder writes an 8-bit palette image, which is what this case feeds
            // in.
            string file = SaveFile(Picture(300, 200), "indexed.gif", ImageFormat.Gif);
            using (var form = new frmPhoto("metel/courseimg/", "indexed"))
            {
                Drop(form, new DataObject(DataFormats.FileDrop, new[] { file }));

                Assert.Equal(new Size(300, 200), StoredSize("metel/courseimg/indexed"));
            }
        }

        [Fact]
        public void FormWithoutUuidOrPathStoresUnderPersonAndNewUuid()
        {
            string file = SaveFile(Picture(100, 100), "person.png");
            // With an empty path and uuid, the key is expected to be person/, the uuid's first two
            // characters, a slash, and then the uuid. For example, 3f2a… gives person/3f/3f2a….
            using (var form = new frmPhoto("", ""))
            {
                Drop(form, new DataObject(DataFormats.FileDrop, new[] { file }));

                string uuid = Get<string>(form, "uuid");
                // Parse throws unless the form filled the field with a real GUID, which fails the
                // test.
                Guid.Parse(uuid);
                Assert.Equal(new Size(100, 100), StoredSize("person/" + uuid.Substring(0, 2) + "/" + uuid));
            }
        }

        [Fact]
        public void OpenedWithStoredUuidShowsItAndClosesOk()
        {
            string file = SaveFile(Picture(400, 300), "stored.png");
            // The first form only puts the object at metel/courseimg/stored in the bucket folder,
            // and that folder is what the host serves.
            using (var upload = new frmPhoto("metel/courseimg/", "stored"))
            {
                Drop(upload, new DataObject(DataFormats.FileDrop, new[] { file }));
            }
            StartHost();
            var form = new frmPhoto("", "stored");
            // Show raises Load, so the picture is expected to be fetched and shown by the next
            // line. The form is not in a using block, and closing a modeless shown form disposes
            // it.
            form.Show();

            Assert.Equal(new Size(400, 300), Get<PictureBox>(form, "picView").Image.Size);
            Assert.Equal("stored", Get<ToolStripStatusLabel>(form, "tsslID").Text);
            form.Close();
            Assert.Equal(DialogResult.OK, form.DialogResult);
        }

        [Fact]
        public void DroppedWebLinkIsDownloadedScaledAndStored()
        {
            // The host serves the bucket folder, so the URL path /web.png maps to this file. The
            // host name is never resolved, because the proxy receives the whole URL.
            SaveFile(Picture(1440, 900), Path.Combine("hz-img-nar-gd", "web.png"));
            StartHost();
            using (var form = new frmPhoto("metel/courseimg/", "weblink"))
            {
                Drop(form, new DataObject(DataFormats.Text, "http://img.photohost.example/web.png"));

                Assert.Equal(new Size(720, 450), StoredSize("metel/courseimg/weblink"));
                Assert.Equal(new Size(720, 450), Get<PictureBox>(form, "picView").Image.Size);
            }
        }

        [Fact]
        public void DroppedLinkToMissingPictureLeavesErrorAndStoresNothing()
        {
            StartHost();
            using (var form = new frmPhoto("metel/courseimg/", "missing"))
            {
                // No file lies at this path, so the host answers 404, and the test expects that
                // number in the error text.
                Drop(form, new DataObject(DataFormats.Text, "http://img.photohost.example/metel/courseimg/none"));

                Assert.Contains("404", Get<ToolStripStatusLabel>(form, "tsslMsg").Text);
                // StartHost does not create the bucket folder, so its absence shows that nothing
                // was stored.
                Assert.False(Directory.Exists(Path.Combine(store, "hz-img-nar-gd")));
            }
        }

        /// <summary>
        /// Starts the picture host stand-in on the bucket folder and sends web requests through it.
        /// </summary>
        private void StartHost()
        {
            // Binding to port 0 lets the system choose a free port, which is freed again so the
            // host can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var args = new[] { port.ToString(), Path.Combine(store, "hz-img-nar-gd") };
            // Main loops forever, so it runs on a background thread that does not keep the test
            // process alive.
            new Thread(() => Assembly.Load("PhotoHost").EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
            // Connections are tried until one succeeds. Failures 0 to 49 sleep 100 ms each, about
            // 5 s in all, and the 51st failure no longer matches the filter and is thrown.
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException) when (i < 50)
                {
                    Thread.Sleep(100);
                }
            }
            // This is process-wide and stays set for later tests.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        private DragDropEffects Drop(frmPhoto form, DataObject data)
        {
            // The same args object goes to both handlers, so the Effect that DragEnter sets is
            // what decides whether DragDrop runs, as in a real drag.
            var e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Call(form, "frmPhoto_DragEnter", form, e);
            if (e.Effect != DragDropEffects.None)
            {
                Call(form, "frmPhoto_DragDrop", form, e);
            }
            return e.Effect;
        }

        /// <summary>
        /// The subfolder is created for names such as hz-img-nar-gd/web.png. The format defaults to
        /// PNG, and the bitmap is disposed, so the caller must not use it afterwards.
        /// </summary>
        private string SaveFile(Bitmap picture, string name, ImageFormat format = null)
        {
            string file = Path.Combine(store, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            picture.Save(file, format ?? ImageFormat.Png);
            picture.Dispose();
            return file;
        }

        /// <summary>
        /// A steel-blue picture with an orange ellipse in its top-left quarter, using integer
        /// halves, so even 10x10 gets a 5x5 ellipse.
        /// </summary>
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
            // The using block releases the file once its size is read, so Dispose can delete the
            // folder.
            using (var stored = new Bitmap(Path.Combine(store, "hz-img-nar-gd", key)))
            {
                return stored.Size;
            }
        }

        private static void Call(frmPhoto form, string method, params object[] args)
        {
            // A wrong name makes GetMethod return null and the call throw, and exceptions from the
            // handler arrive wrapped in TargetInvocationException.
            typeof(frmPhoto).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private static T Get<T>(frmPhoto form, string field)
        {
            // The cast throws if the field does not hold a T.
            return (T)typeof(frmPhoto).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
