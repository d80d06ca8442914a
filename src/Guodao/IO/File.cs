using System.IO;

namespace Guodao.IO
{
    public static class File
    {
        /// <summary>
        /// Creates the folder that is to hold filePath when it isn't there.
        /// </summary>
        public static void CreateFileDirectory(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
    }
}
