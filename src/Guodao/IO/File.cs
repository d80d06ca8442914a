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
            // CreateDirectory does nothing for a folder that is already there.
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
    }
}
