/*
 * Holds a fixed one-row FileItems list whose rows expose FileName, Size and Status like the page's
 * row type.
 */
using System.Collections.ObjectModel;

namespace OFD_Prisabex
{
    public class DesignTimeViewModel
    {
        public ObservableCollection<FileItem> FileItems { get; set; }

        public DesignTimeViewModel()
        {
            FileItems = new ObservableCollection<FileItem>
            {
                new FileItem { FileName = "示例文件.txt", Size = "1.2 MB", Status = "已完成" }
            };
        }

        /// <summary>
        /// Plain property bag; changing its values after construction raises no notifications.
        /// </summary>
        public class FileItem
        {
            public string FilePath { get; set; }
            public string FileName { get; set; }
            public string Size { get; set; }

            public string Status { get; set; }
        }
    }
}
