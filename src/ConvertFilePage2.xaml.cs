/*
 * Code-behind for a WPF page that holds a list of files queued for conversion to OFD and starts
 * converting them all in one batch. Files are added through addFileItem and removed by each row's
 * delete button. A combo box picks the output target: a folder beside the sources, or OutputPath,
 * which defaults to a desktop folder or a user-picked one. The start button launches one
 * background task per file and moves each row through its status text. The page reads and writes
 * the conversion count kept by the owning ConvertPage, and the isConverting flag blocks deletes
 * and a second start while a batch runs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using OFD_Prisabex.StaticForm;
using System.Threading.Tasks;
using Button = System.Windows.Controls.Button;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace OFD_Prisabex
{
    public partial class ConvertFilePage2 : Page, INotifyPropertyChanged
    {
        
        /// <summary>
        /// One row of the file list. Status, progress and visiable raise PropertyChanged so bound
        /// controls refresh. FilePath, FileName and Size are plain properties and do not notify, so
        /// changing them after a row is shown does not update the view.
        /// </summary>
        public class FileItem : INotifyPropertyChanged
        {
            public string FilePath { get; set; }
            public string FileName { get; set; }
            public string Size { get; set; }

            private string _status;
            public string Status { 
                get { return _status; }
                set
                {
                    // Equal values raise no event, which avoids redundant binding refreshes when
                    // the same status or progress is set again.
                    if (_status != value)
                    {
                        _status = value;
                        OnPropertyChanged(nameof(Status));
                    }
                }
            }

            private int _progress;
            public int progress
            {
                get { return _progress; }
                set
                {
                    if (_progress != value)
                    {
                        _progress = value;
                        OnPropertyChanged(nameof(progress));
                    }
                }
            }

            private bool _visiable;
            public bool visiable
            {
                get { return _visiable; }
                set
                {
                    if(_visiable!= value)
                    {
                        _visiable = value;
                        OnPropertyChanged(nameof(visiable));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                
            }
        }

        public bool isConvert()
        {
            return isConverting;
        }
        /// <summary>
        /// Owning page, used for the conversion count, the limit check and clearing everything when
        /// the list empties.
        /// </summary>
        private ConvertPage _convertPage;
        bool isConverting = false;
        /// <summary>
        /// True when the "SourcePath" combo item is chosen; each output is then written to its
        /// source file's own folder instead of OutputPath.
        /// </summary>
        bool isSourcePath = false;
        /// <summary>
        /// Finished-task counter for the current batch, raised with Interlocked from pool threads
        /// and compared with FileItems.Count.
        /// </summary>
        int completedCount = 0;
        public string OutputPath
        {
            get => _outputPath;
            set {
                _outputPath = value;
                OnPropertyChanged(nameof(OutputPath));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        public ObservableCollection<FileItem> FileItems { get; set; }
        public string _outputPath = "";
        public string _outputFilePath = "";
        public ConvertFilePage2(ConvertPage convertPage)
        {
            InitializeComponent();
            FileItems = new ObservableCollection<FileItem>();
            // The page is its own DataContext, so the XAML binds directly to FileItems and
            // OutputPath.
            this.DataContext = this;
            this.Loaded += (sender, e) =>
            {
                updateFileitems();
                // Setting the index on load raises cmbSelectionChanged, so the first combo item's
                // tag sets isSourcePath and the button visibility.
                cmbFilePath.SelectedIndex = 0;
            };
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Path.Combine gets a single joined string here, so the result is the desktop path
            // plus the separator and folder name, for example C:\Users\x\Desktop\全方位OFD转换器.
            OutputPath = Path.Combine(desktop + "\\全方位OFD转换器");
            _convertPage = convertPage;
            
        }

        public void updateFileitems()
        {

        }

        public void clearFile()
        {
            this.FileItems.Clear();
        }

        public bool IsHasFileItems()
        {
            if (FileItems.Count == 0)
            {
                return false;
            }
            return true;
        }
        public bool addFileItem(string path, string size)
        {
            // Duplicates are found by exact string equality on the path, so the same file written
            // with different letter case is added twice.
            bool isExist = FileItems.Any(item => item.FilePath == path);
            if (!isExist)
            {
                string fileName = System.IO.Path.GetFileName(path);
                FileItems.Add(new FileItem { FilePath = path, FileName = fileName ,Size = size , Status = "待处理"});
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// With no argument and a non-empty list, the output folder becomes the first file's
        /// folder: C:\Docs\a.pdf gives C:\Docs. An empty argument with an empty list sets
        /// OutputPath to the empty string.
        /// </summary>
        public void updateOutputPath(string path= "")
        {
            if(path == string.Empty && FileItems.Count != 0)
            {
                OutputPath = System.IO.Path.GetDirectoryName(FileItems[0].FilePath);
                return;
            }
            OutputPath = path;
        }
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Border border)
            {
                border.BorderBrush = new SolidColorBrush(Colors.Blue);
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Border border)
            {
                border.BorderBrush = new SolidColorBrush(Colors.LightGray);
            }
        }
        private void Button_deleteItem(object sender, RoutedEventArgs e)
        {
            // Rows cannot be removed mid-batch, because the running continuations compare
            // completedCount with FileItems.Count.
            if (isConverting)
            {
                App.hint("正在转换中，请勿删除");
                return;
            }
            if (sender is Button button)
            {
                // Each delete button's DataContext is the FileItem of its row, which is how the
                // clicked row is found.
                var item = button.DataContext as FileItem;
                if (item != null)
                {
                    FileItems.Remove(item);
                }
            }
            // Once the last row is gone, the owning page is told to reset.
            if(!IsHasFileItems())
            {
                _convertPage.clearAll();
            }
        }
        private void Border_OpenOutputPathClick(object sender, MouseButtonEventArgs e)
        {
            string path = OutputPath;
            // 使用Directory.Exists直接检查文件夹
            if (Directory.Exists(path))
            {
                Process.Start("explorer.exe", path);
            }
            else if (File.Exists(path)) // 检查是否为文件，若为文件则打开所在文件夹并选中文件
            {
                // The /select switch makes Explorer open the parent folder with the file
                // highlighted; the quotes keep paths with spaces whole.
                Process.Start("explorer.exe", $"/select,\"{path}\"");
            }
        }
        private void Button_startConvertAll(object sender, RoutedEventArgs e)
        {
            // The flag is set before the dialog below and cleared on every exit path, so a second
            // click during the dialog or the batch is refused.
            if (isConverting)
            {
                App.hint("正在转换中，请勿重复操作");
                return;
            }
            isConverting = true;
            completedCount = 0;
            // When this returns false, the limit dialog is shown and the batch is capped by
            // ConvertCount reaching 5.
            bool isVip = _convertPage.IsNoVIPConvertCount();
            int ConvertCount = _convertPage.getConvertCount();
            if (!isVip)
            {
                NoVIPWindow vipWindow = new NoVIPWindow(ConvertCount);
                bool? ok = vipWindow.ShowDialog();
                // Only an explicit false result cancels; a true or null result from ShowDialog
                // continues into the conversion.
                if (ok == false)
                {
                    isConverting = false;
                    return;
                }
            }
            try
            {
                List<string> errorFileList = new List<string>();
                // The loop does not wait for its tasks: every file is started at once on the
                // thread pool and the method returns before any finishes.
                foreach (var fileItem in FileItems)
                {
                    // ConvertCount only rises in continuations, so this cap stops new files only
                    // once enough earlier tasks have succeeded by the time the loop reaches them.
                    if(!isVip && ConvertCount >= 5)
                    {
                        break;
                    }
                    Dispatcher.Invoke(() =>
                    {
                        fileItem.Status = "处理中";
                        fileItem.visiable = true;
                        fileItem.progress = 0;
                    });
                    string folder = Path.GetDirectoryName(fileItem.FilePath);
                    string fileNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(fileItem.FilePath);
                    string type = System.IO.Path.GetExtension(fileItem.FilePath);
                    string outputPath = string.Empty;
                    // With a custom or default output target, all files go to OutputPath instead
                    // of their source folder.
                    if (!isSourcePath)
                    {
                        folder = OutputPath;
                    }
                    // The default and custom folders end in 全方位OFD转换器, which may not exist yet.
                    Directory.CreateDirectory(folder);
                    // Progress<T> created on the UI thread posts its callback back to that thread,
                    // so the converters can report from the pool thread and the binding is updated
                    // safely.
                    Progress<int> progress = new Progress<int>(value => fileItem.progress = value);
                    Task.Factory.StartNew(() =>  
                    {  
                        bool success = true;  
                        // The output name is the source name with .ofd, so report.docx becomes
                        // report.ofd in the chosen folder.
                        outputPath = System.IO.Path.Combine(folder, fileNameWithoutExt + ".ofd");  
                        
                        // The extension match ignores case, so .PDF and .pdf both go to the PDF
                        // converter; any extension not listed ends as a failure.
                        switch (type.ToLower())  
                        {  
                            case ".pdf":  
                                success = ofdConverter.ConvertPdfToOfd(fileItem.FilePath, outputPath , progress , isVip);  
                                break;  
                            case ".docx":  
                                success = ofdConverter.ConvertDocxToOfd(fileItem.FilePath, outputPath,progress , isVip);  
                                break;  
                            case ".xlsx":  
                                success = ofdConverter.ConvertExcelToOfd(fileItem.FilePath , outputPath, progress , isVip);
                                break;  
                            case ".txt":  
                                success = ofdConverter.ConvertTxtToOfd(fileItem.FilePath , outputPath, progress,isVip);  
                                break;  
                            case ".ppt":
                                success = ofdConverter.ConvertPptToOfd(fileItem.FilePath, outputPath, progress, isVip);
                                break;  
                            default:  
                                success = false;  
                                break;  
                        }  
                        // Returning the row with the result lets the continuation update the
                        // correct item without reading the loop variable.
                        return new { success, outputPath, fileItem };  
                    }).ContinueWith(t =>   
                    {  
                        // A converter that throws faults the task, and the file counts as failed.
                        var result = t.IsFaulted ? new { success = false, outputPath, fileItem } : t.Result;
                        // Each finishing task overwrites this, so the success window receives the
                        // path of whichever file completed last.
                        _outputFilePath = result.outputPath;

                        if (result.success)  
                        {
                            // Continuations run on TaskScheduler.Default, a pool thread, so row
                            // changes go through the Dispatcher.
                            Dispatcher.Invoke(() => {
                                result.fileItem.visiable = false;
                                result.fileItem.Status = "已完成";
                            });
                            if (!isVip)
                            {
                                // Only successful conversions count toward the limit; Interlocked
                                // keeps concurrent continuations from losing increments.
                                System.Threading.Interlocked.Increment(ref ConvertCount);
                            }
                        }  
                        else  
                        {
                            // Several continuations may fail at the same time, so additions to the
                            // shared list are serialized.
                            lock (errorFileList)
                            {
                                errorFileList.Add(result.fileItem.FilePath);
                            }
                            Dispatcher.Invoke(() => {
                                result.fileItem.visiable = false;
                                result.fileItem.Status = "转换失败";
                            });
                        }
                        // 检查是否全部完成  
                        // 线程安全的计数器递增  
                        if (System.Threading.Interlocked.Increment(ref completedCount) == FileItems.Count || (!isVip && ConvertCount >= 5))
                        {
                            // This block runs once every row has finished, or as soon as the limit
                            // count is reached. It then stores the updated count on the owning
                            // page, clears isConverting and shows the success window or the list
                            // of failed files.
                            Dispatcher.Invoke(() =>  
                            {
                                _convertPage.setConvertCount(ConvertCount);
                                isConverting = false;
                                if (errorFileList.Count == 0)  
                                {
                                    SuccessWindow w = new SuccessWindow(App.mainWindow, _outputFilePath);
                                    w.setSuccess();
                                    w.ShowDialog();
                                }  
                                else  
                                {
                                    ErrorWindow errorWin = new ErrorWindow(App.mainWindow);
                                    errorWin.AddErrorItem("文件导出失败，请检查文件是否完整", errorFileList);
                                    // The error window is shown modelessly with Show, while the
                                    // success window blocks with ShowDialog.
                                    errorWin.Show();
                                }
                                
                            });
                        }  
                    }, TaskScheduler.Default); 
                }
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while starting the tasks reach here, such as
                // CreateDirectory failing; failures inside a task are handled by its continuation.
                App.LogException(ex);
                isConverting = false;
            }
        }

        private void CmbItem_setOutputPath()
        {
            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
            {
                folderDialog.Description = "请选择一个文件夹";
                // The dialog opens at the root of drive C.
                folderDialog.SelectedPath = "C:\\";
                folderDialog.ShowNewFolderButton = true; // 允许新建文件夹  
                if (folderDialog.ShowDialog() == DialogResult.OK)
                {
                    string selectFolder = folderDialog.SelectedPath;
                    // The fixed subfolder is added to the folder picked. For example, D:\Out
                    // becomes D:\Out\全方位OFD转换器.
                    OutputPath = Path.Combine(selectFolder, "全方位OFD转换器");
                }
            }
        }
        private void cmbSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbFilePath.SelectedItem is ComboBoxItem selectedItem)
            {
                string tag = selectedItem.Tag as string;
                switch (tag)
                {
                    case "CustomPath":
                        // 执行用户自定义操作  
                        bdrGoToOutputPath.Visibility = Visibility.Visible;
                        isSourcePath = false;
                        CmbItem_setOutputPath();

                        // Selection is moved back to the first item after the dialog, which raises
                        // this handler again for that item. A later visit to the custom entry
                        // therefore also registers as a change.
                        cmbFilePath.SelectedIndex = 0;
                        break;
                    case "OutputPath":
                        // 执行输出路径操作  
                        bdrGoToOutputPath.Visibility = Visibility.Visible;
                        isSourcePath = false;
                        break;
                    case "SourcePath":
                        // 执行源路径操作  
                        bdrGoToOutputPath.Visibility = Visibility.Collapsed;
                        isSourcePath = true;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
