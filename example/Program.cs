using System;
using System.Windows.Forms;
using PhotoEditor;

namespace Example
{
    /// <summary>
    /// Plays the calling program: opens frmPhoto with path and uuid from the arguments (empty when
    /// absent) and prints the DialogResult when it closes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : "";
            string uuid = args.Length > 1 ? args[1] : "";
            using (var form = new frmPhoto(path, uuid))
            {
                Console.WriteLine(form.ShowDialog());
            }
        }
    }
}
