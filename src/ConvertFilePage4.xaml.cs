/*
 * Holds the list of images to turn into OFD files and runs their conversion. addFileItem fills
 * FileItems, and Button_startConvertAll starts one task per row; each task's continuation updates
 * its row on the UI thread and counts finished files. isConverting blocks deletes and a second
 * start while a batch runs, and is cleared when the last continuation reports or a non-member's
 * count reaches 5. Files go to OutputPath unless the combo box picks the source folder, which sets
 * isSourcePath. ConvertPage supplies the membership check and the stored count, and is reset when
 * the list empties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using OFD_Prisabex.StaticForm;
using Button = System.Windows.Controls.Button;
using FileItem = OFD_Prisabex.ConvertFilePage2.FileItem;

namespace OFD_Prisabex
{
    /// <summary>
    /// 图片转OFD页面. Built as ConvertFilePage2 is, and its list rows are ConvertFilePage2's
    /// FileItem.
    /// </summary>
    public partial class ConvertFilePage4 : Page, INotifyPropertyChanged
    {
        private ConvertPage _convertPage;
        /// <summary>
        /// Set when a batch starts and cleared on the UI thread when it ends or cannot start;
        /// delete and start both refuse to act while it is true.
        /// </summary>
        bool isConverting = false;
        /// <summary>
        /// True when each .ofd is written beside its source image instead of under OutputPath.
        /// </summary>
        bool isSourcePath = false;
        /// <summary>
        /// Finished tasks in the current batch, raised with Interlocked from the continuations and
        /// reset to 0 at each start.
        /// </summary>
        int completedCount = 0;
        public string _outputPath = "";
        /// <summary>
        /// Path of the file whose task reported last; the success window receives it.
        /// </summary>
        public string _outputFilePath = "";
        /// <summary>
        /// The setter raises PropertyChanged, so bindings against this page, which is its own
        /// DataContext, see a newly picked folder.
        /// </summary>
        public string OutputPath
        {
            get => _outputPath;
            set
            {
                _outputPath = value;
                OnPropertyChanged(nameof(OutputPath));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        public ObservableCollection<FileItem> FileItems { get; set; }

        public ConvertFilePage4(ConvertPage convertPage)
        {
            InitializeComponent();
            FileItems = new ObservableCollection<FileItem>();
            this.DataContext = this;
            // The page starts on the first combo box entry once it has loaded.
            this.Loaded += (sender, e) => cmbFilePath.SelectedIndex = 0;
            // Default output folder is a subfolder on the desktop; it is created only when a
            // conversion starts.
            OutputPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "全方位OFD转换器");
            _convertPage = convertPage;
        }

        public bool isConvert()
        {
            return isConverting;
        }

        public void clearFile()
        {
            FileItems.Clear();
        }

        public bool IsHasFileItems()
        {
            return FileItems.Count != 0;
        }

        /// <summary>
        /// A path already listed is not added again, and false is returned.
        /// </summary>
        public bool addFileItem(string path, string size)
        {
            // The full path is compared with ==, which is case-sensitive, so the same file given
            // with other letter case becomes a second row.
            if (FileItems.Any(item => item.FilePath == path))
            {
                return false;
            }
            // New rows wait as 待处理 until a batch marks them 处理中.
            FileItems.Add(new FileItem { FilePath = path, FileName = Path.GetFileName(path), Size = size, Status = "待处理" });
            return true;
        }

        private void Button_deleteItem(object sender, RoutedEventArgs e)
        {
            if (isConverting)
            {
                App.hint("正在转换中，请勿删除");
                return;
            }
            if (sender is Button button && button.DataContext is FileItem item)
            {
                FileItems.Remove(item);
            }
            // An empty list also resets the parent ConvertPage, even after a click that removed
            // nothing.
            if (!IsHasFileItems())
            {
                _convertPage.clearAll();
            }
        }

        private void Border_OpenOutputPathClick(object sender, MouseButtonEventArgs e)
        {
            if (Directory.Exists(OutputPath))
            {
                // A folder not yet created opens nothing.
                Process.Start("explorer.exe", OutputPath);
            }
        }

        /// <summary>
        /// Each image becomes &lt;folder&gt;\&lt;name&gt;.ofd on its own task. Non-members see
        /// NoVIPWindow first, and no file starts once their count reaches 5.
        /// </summary>
        private void Button_startConvertAll(object sender, RoutedEventArgs e)
        {
            if (isConverting)
            {
                App.hint("正在转换中，请勿重复操作");
                return;
            }
            isConverting = true;
            completedCount = 0;
            // The result is used as membership: true skips the NoVIPWindow prompt and the limit of
            // 5.
            bool isVip = _convertPage.IsNoVIPConvertCount();
            // Free conversions already used; each successful file raises it, and it is written
            // back to ConvertPage when the batch ends.
            int ConvertCount = _convertPage.getConvertCount();
            // From 5 upward NoVIPWindow hides its continue button, so closing it returns false and
            // the batch stops here with isConverting cleared.
            if (!isVip && new NoVIPWindow(ConvertCount).ShowDialog() == false)
            {
                isConverting = false;
                return;
            }
            try
            {
                List<string> errorFileList = new List<string>();
                // The loop only queues tasks and does not wait for them, so every row is marked at
                // once and results arrive later in any order.
                foreach (var fileItem in FileItems)
                {
                    // ConvertCount is raised only by continuations on other threads, and rows
                    // reached after it hits 5 are not started.
                    if (!isVip && ConvertCount >= 5)
                    {
                        break;
                    }
                    fileItem.Status = "处理中";
                    fileItem.visiable = true;
                    fileItem.progress = 0;
                    string folder = isSourcePath ? Path.GetDirectoryName(fileItem.FilePath) : OutputPath;
                    Directory.CreateDirectory(folder);
                    // Only the extension is replaced: in source-path mode D:\pics\photo.jpg
                    // becomes D:\pics\photo.ofd, and a.png and a.jpg in one folder both map to
                    // a.ofd.
                    string outputPath = Path.Combine(folder, Path.GetFileNameWithoutExtension(fileItem.FilePath) + ".ofd");
                    // A Progress<int> created on the UI thread posts its reports there, so the
                    // converter can update the row without Dispatcher.
                    Progress<int> progress = new Progress<int>(value => fileItem.progress = value);
                    // The continuation runs on the thread pool, so row changes go through
                    // Dispatcher.Invoke and the shared counters use lock and Interlocked.
                    Task.Factory.StartNew(() => ofdConverter.ConvertImageToOfd(fileItem.FilePath, outputPath, progress)).ContinueWith(t =>
                    {
                        _outputFilePath = outputPath;
                        Dispatcher.Invoke(() =>
                        {
                            fileItem.visiable = false;
                            // t.Result is read only for a task that did not fault, because reading
                            // it on a faulted task rethrows.
                            fileItem.Status = !t.IsFaulted && t.Result ? "已完成" : "转换失败";
                        });
                        // A converter that throws faults the task, and the file counts as failed.
                        if (t.IsFaulted || !t.Result)
                        {
                            lock (errorFileList)
                            {
                                errorFileList.Add(fileItem.FilePath);
                            }
                        }
                        else if (!isVip)
                        {
                            Interlocked.Increment(ref ConvertCount);
                        }
                        // The batch ends when the last task reports or, for a non-member, once the
                        // count reaches 5: with 3 already used, two successes make 5 and end it.
                        if (Interlocked.Increment(ref completedCount) == FileItems.Count || (!isVip && ConvertCount >= 5))
                        {
                            Dispatcher.Invoke(() =>
                            {
                                // The new free count is stored before isConverting is cleared.
                                _convertPage.setConvertCount(ConvertCount);
                                isConverting = false;
                                if (errorFileList.Count == 0)
                                {
                                    // The success window gets the path of the file that reported
                                    // last.
                                    SuccessWindow successWindow = new SuccessWindow(App.mainWindow, _outputFilePath);
                                    successWindow.setSuccess();
                                    successWindow.ShowDialog();
                                }
                                else
                                {
                                    ErrorWindow errorWindow = new ErrorWindow(App.mainWindow);
                                    errorWindow.AddErrorItem("文件导出失败，请检查文件是否完整", errorFileList);
                                    // Shown modeless, unlike the success window; closing it hides
                                    // the main window's overlay.
                                    errorWindow.Show();
                                }
                            });
                        }
                    }, TaskScheduler.Default);
                }
            }
            catch (Exception ex)
            {
                // Errors while queuing, such as a folder that cannot be created, are logged and
                // free the page; tasks already queued still run.
                App.LogException(ex);
                isConverting = false;
            }
        }

        private void cmbSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(cmbFilePath.SelectedItem is ComboBoxItem selectedItem))
            {
                return;
            }
            switch (selectedItem.Tag as string)
            {
                case "CustomPath":
                    isSourcePath = false;
                    // The chosen folder gets the 全方位OFD转换器 subfolder added; cancelling keeps the
                    // old OutputPath.
                    using (FolderBrowserDialog folderDialog = new FolderBrowserDialog { Description = "请选择一个文件夹", ShowNewFolderButton = true })
                    {
                        if (folderDialog.ShowDialog() == DialogResult.OK)
                        {
                            OutputPath = Path.Combine(folderDialog.SelectedPath, "全方位OFD转换器");
                        }
                    }
                    // Back on the first item, which shows the new OutputPath.
                    cmbFilePath.SelectedIndex = 0;
                    break;
                case "OutputPath":
                    bdrGoToOutputPath.Visibility = Visibility.Visible;
                    // Output goes to OutputPath, and the open-folder button is shown.
                    isSourcePath = false;
                    break;
                case "SourcePath":
                    bdrGoToOutputPath.Visibility = Visibility.Collapsed;
                    isSourcePath = true;
                    break;
            }
        }
    }
}
