/*
 * Keeps a list of files to convert from OFD to PDF, Word or text, and runs the conversions. The
 * page itself is the DataContext, so the XAML binds to FileItems and OutputPath. Clicking a format
 * border stores the choice in _currentOption and animates a dot, and the combo box decides whether
 * output goes to OutputPath or next to each source file. Starting a batch launches one background
 * task per file and sets isConverting, which blocks deletion, format changes and re-entry. Each
 * task's continuation updates its row on the UI thread. The continuation that completes the batch
 * writes back the conversion count, clears isConverting and shows a success or error window.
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
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using static OFD_Prisabex.ConvertFilePage;

namespace OFD_Prisabex
{
    /// <summary>
    /// 这里是转换文件页面
    /// </summary>
    public partial class ConvertFilePage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Owning page, used to read and store the conversion count and to call clearAll when the
        /// list empties.
        /// </summary>
        private ConvertPage _convertPage;
        /// <summary>
        /// Chosen output format, matched in the conversion switch: 1 gives .pdf, 2 gives .docx, 3
        /// gives .txt.
        /// </summary>
        private int _currentOption = -1;
        /// <summary>
        /// Outer option border now selected; the first child of its StackPanel is the inner border
        /// that gets the blue fill and the dot.
        /// </summary>
        private Border _currentBorder;
        /// <summary>
        /// Set when a batch starts and cleared by the continuation that ends it, or when the dialog
        /// cancels the batch.
        /// </summary>
        private bool isConverting;
        /// <summary>
        /// Set only by cmbSelectionChanged; when true, the batch writes each output into its source
        /// file's folder.
        /// </summary>
        private bool isSourcePath;//输出是否为原始文件位置
        /// <summary>
        /// Exposes the running flag to code outside the page.
        /// </summary>
        public bool isConvert()
        {
            return this.isConverting;
        }

        // 输出路径
        public string _outputPath = "";
        /// <summary>
        /// Raises PropertyChanged so bound controls refresh; writing _outputPath directly skips
        /// that notification.
        /// </summary>
        public string OutputPath 
        { 
            get=> _outputPath;
            set
            {
                _outputPath = value;
                OnPropertyChanged(nameof(OutputPath));
            }
        }
        /// <summary>
        /// Output path of the most recently finished conversion, whether it succeeded or failed;
        /// empty until then, and preferred over OutputPath when the output location is opened.
        /// </summary>
        public string OutputFilePath = "";// 输出文件路径
        // 实现INotifyPropertyChanged接口
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 通知属性变更
        /// </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public ObservableCollection<FileItem> FileItems { get; set; }
        /// <summary>
        /// Row model; only progress, visiable and Status raise notifications, so changing FilePath,
        /// FileName or Size after adding does not refresh the UI.
        /// </summary>
        public class FileItem : INotifyPropertyChanged
        {
            public string FilePath { get; set; }
            public string FileName { get; set; }
            public string Size { get; set; }

            private string _status;

            private int _progress;
            /// <summary>
            /// Receives values the converter reports through Progress&lt;int&gt;; the equality
            /// check skips notifications when the value repeats.
            /// </summary>
            public int progress
            {
                get => _progress;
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
            /// <summary>
            /// Shows the row's progress bar: set true when its conversion starts and false on
            /// success or failure.
            /// </summary>
            public bool visiable
            {
                get =>_visiable;
                set
                {
                    if (_visiable != value)
                    {
                        _visiable = value;
                        OnPropertyChanged(nameof(visiable));
                    }
                }
            }
            /// <summary>
            /// Moves from 待处理 on add to 处理中 while running, then to 已完成 or 转换失败.
            /// </summary>
            public string Status
            {
                get => _status;
                set
                {
                    if (_status != value)
                    {
                        _status = value;
                        OnPropertyChanged(nameof(Status));
                    }
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ConvertFilePage(ConvertPage convertPage)
        {
            // Must run before the named controls below are touched.
            InitializeComponent();
            FileItems = new ObservableCollection<FileItem>();
            DataContext = this;
            Loaded+= (sender, e) => updateFileitems();
            // 添加默认输出文件
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Combine with one element returns it as is, so a desktop at D:\Desktop gives
            // D:\Desktop\全方位OFD转换器.
            OutputPath = System.IO.Path.Combine(new[] { desktopPath + "\\全方位OFD转换器" });
            // Raises cmbSelectionChanged, which applies the first item's tag.
            cmbFilePath.SelectedIndex = 0;
            // Preselects the PDF option so the visuals match _currentOption.
            _currentBorder = bdrPDFOption;
            _currentOption = 1;
            Border innerBorder = (bdrPDFOption.Child as StackPanel)?.Children[0] as Border;
            innerBorder.Background = new SolidColorBrush(Colors.Blue);
            AnimateSelection(innerBorder, true);
            this._convertPage = convertPage;
        }

        /// <summary>
        /// 是否有文件项目
        /// </summary>
        /// <returns></returns>
        public bool IsHasFileItems()
        {
            // Button_deleteItem uses a false result to tell the owning page to clear.
            if(FileItems.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// 更新文件项目
        /// </summary>
        public void updateFileitems()
        {
           
        }

        /// <summary>
        /// 清空文件
        /// </summary>
        public void clearFile()
        {
            FileItems.Clear();
        }

        /// <summary>
        /// 添加需要进行处理的文件项目
        /// </summary>
        /// <param name="path"></param>
        public bool addFileItem(string path, string size) {
            // Exact, case-sensitive path comparison: C:\a.ofd and c:\a.ofd both get added. A false
            // return tells the caller the path was already listed.
            if(!FileItems.Any(item=>item.FilePath == path))
            {
                string fileName = System.IO.Path.GetFileName(path);
                FileItems.Add(new FileItem { FilePath = path, FileName = fileName,Size = size, Status="待处理"});
                return true;
            }
            return false;
        }

        public void Border_MouseEnter(object sender,MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border != null) border.BorderBrush = new SolidColorBrush(Colors.Blue);
        }

        public void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border != null) border.BorderBrush = new SolidColorBrush(Colors.LightGray);
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_deleteItem(object sender, RoutedEventArgs e)
        {
            // Refused during a batch, because running continuations still update these items and
            // count completions against the starting total.
            if (isConverting)
            {
                App.hint("正在转换中，请勿删除");
                return;
            }
            Button btn = sender as Button;
            if (btn != null)
            {
                // The button's DataContext is the row it sits in.
                FileItem item = btn.DataContext as FileItem;
                if (item != null)
                {
                    FileItems.Remove(item);
                }
            }
            // Removing the last row makes the owning page clear its state.
            if (!IsHasFileItems()) _convertPage.clearAll();
        }

        /// <summary>
        /// 打开输出文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_OpenOutputPathClick(object sender, MouseButtonEventArgs e) {          
            // Prefers the last converted file; with none yet, falls back to the output folder.
            string folderPath = this.OutputFilePath;
            if (folderPath == "")
                folderPath = this.OutputPath;
            if (Directory.Exists(folderPath)) { 
                // 打开文件夹
                System.Diagnostics.Process.Start("explorer.exe", folderPath);
            }
            else if (File.Exists(folderPath))
            {
                // A file is opened in Explorer with it selected, the path quoted so spaces
                // survive.
                Process.Start("explorer.exe", "/select,\"" + folderPath + "\"");
            }
        }

        /// <summary>
        /// Replaces the target's content with a Grid holding a white ellipse that grows from 0 to
        /// half the target's width, so a width of 20 gives a 10-unit dot, or shrinks to 0 when
        /// deselecting, over 200 ms.
        /// </summary>
        private void AnimateSelection(Border target, bool isSelected)
        {
            // 创建动态圆点
            var ellipse = new Ellipse
            {
                Fill = Brushes.White,
                Width = 0,
                Height = 0,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            if (target.Child == null)
            {
                target.Child = new Grid();
            }

            // 将圆点添加到目标border
            var grid = target.Child as Grid;
            // Clearing leaves only one dot per option, whatever an earlier call added.
            grid.Children.Clear();
            grid.Children.Add(ellipse);

            // 动画参数
            double targetSize = isSelected ? target.Width / 2 : 0;
            var animation = new DoubleAnimation
            {
                To = targetSize,
                Duration = TimeSpan.FromMilliseconds(200),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            // 播放动画
            ellipse.BeginAnimation(FrameworkElement.WidthProperty, animation);
            // Width and height run the same animation, so the dot stays round.
            ellipse.BeginAnimation(FrameworkElement.HeightProperty, animation);
        }

        /// <summary>
        /// Option borders carry their format number in Tag; a tag that doesn't parse as an int is
        /// ignored.
        /// </summary>
        private void Border_OutputTypeClick(object sender, MouseButtonEventArgs e)
        {
            if (isConverting)
            {
                App.hint("正在转换中，请转换结束后再修改转换文件类型");
                return;
            }
            if (sender is Border border)
            {
                if (int.TryParse(border.Tag?.ToString(), out int option))
                {
                    //目标内部border
                    Border innerBorder = (border.Child as StackPanel)?.Children[0] as Border;
                    if (innerBorder == null) return;
                    // The previous option is reset only when another one is clicked; clicking the
                    // same one replays its dot animation.
                    if (_currentBorder != null && _currentBorder != border)
                    {
                        Border previousInnerBorder = (_currentBorder.Child as StackPanel)?.Children[0] as Border;
                        previousInnerBorder.Background = new SolidColorBrush(Colors.White);
                        if (previousInnerBorder != null) AnimateSelection(previousInnerBorder, false);
                    }
                    innerBorder.Background = new SolidColorBrush(Colors.Blue);
                    AnimateSelection(innerBorder, true);
                    _currentBorder = border;
                    // Tags other than 1, 2 or 3 move the highlight but leave _currentOption
                    // unchanged.
                    switch (option)
                    {
                        case 1:
                            _currentOption = 1;
                            break;
                        case 2:
                            _currentOption = 2;
                            break;
                        case 3:
                            _currentOption = 3;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Sets the row's status to 已完成 and writes its name to the console; it calls no converter.
        /// </summary>
        private void Button_startConvert(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                FileItem item = btn.DataContext as FileItem;
                if (item != null)
                {
                    string filePath = item.FileName;
                    Console.WriteLine($"文件路径: {filePath}");
                    item.Status = "已完成"; // 更新状态
                }
            }
        }

        /// <summary>
        /// 异步开始转换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_startConvertAllAsync(object sender, RoutedEventArgs e)
        {
            // Re-entry guard; the flag is set before any dialog so a second click during it is
            // also refused.
            if (isConverting)
            {
                App.hint("正在转换中，请勿重复操作");
                return;
            }
            isConverting = true;
            // When IsNoVIPConvertCount returns false, the counted path applies: NoVIPWindow is
            // shown and the limit below is enforced.
            bool isVip = _convertPage.IsNoVIPConvertCount();
            int ConvertCount = this._convertPage.getConvertCount();
            if(!isVip)
            {
                bool? dialogResult = new StaticForm.NoVIPWindow(ConvertCount).ShowDialog();
                // Only an explicit false cancels; a null result lets the batch go ahead.
                if (dialogResult == false)
                {
                    isConverting = false;
                    return;
                }

            }
            var errorFileList = new List<string>();
            // Fixed at start; continuations compare their completion count with it.
            int totalFiles = FileItems.Count;
            int completedFiles = 0;
            // Starts every task without waiting, so this handler returns while conversions run.
            foreach (var fileItem in FileItems)
            {
                // Stops starting files once the count reaches 5; ConvertCount is the starting
                // count plus successes that continuations have already recorded.
                if (!isVip && ConvertCount >= 5) // 完成五次转换验证
                {
                    return;
                }
                // Runs synchronously here, resetting the row before its task starts.
                Dispatcher.Invoke(() =>
                {
                    fileItem.Status = "处理中";
                    fileItem.visiable = true; // 显示进度条
                    fileItem.progress = 0; // 重置进度条
                });
                // The source file's folder is used only when isSourcePath is set; otherwise
                // OutputPath replaces it.
                var folder = System.IO.Path.GetDirectoryName(fileItem.FilePath);
                string fileNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(fileItem.FilePath);
                // Declared inside the loop, so each task and its continuation share their own
                // copy.
                string outputPath = string.Empty;
                if (!isSourcePath)
                {
                    folder = OutputPath;
                }
                // The default and custom folders end in 全方位OFD转换器, which may not exist yet.
                Directory.CreateDirectory(folder);
                // Created on the UI thread, so reports from the worker thread are posted back to
                // it.
                Progress<int> progress = new Progress<int>((value) =>
                {
                    fileItem.progress = value;
                });
                // Picks the converter by _currentOption and keeps the source name with a new
                // extension: with option 2, a.ofd becomes a.docx in the chosen folder.
                Task.Factory.StartNew(() =>
                {

                    bool isSuccess = false;
                    switch (_currentOption)
                    {
                        case 1:
                            outputPath = System.IO.Path.Combine(folder, $"{fileNameWithoutExt}.pdf");
                            isSuccess = ofdConverter.ConvertOfdToPdf(fileItem.FilePath, outputPath, progress, isVip);
                            break;
                        case 2:
                            outputPath = System.IO.Path.Combine(folder, $"{fileNameWithoutExt}.docx");
                            isSuccess = ofdConverter.ConvertOfdToWord(fileItem.FilePath, outputPath, progress, isVip);
                            break;
                        case 3:
                            outputPath = System.IO.Path.Combine(folder, $"{fileNameWithoutExt}.txt");
                            isSuccess = ofdConverter.ConvertOFDToTXT(fileItem.FilePath, outputPath, progress, isVip);
                            break;
                    }
                    // The anonymous shape matches the faulted-case object built in the
                    // continuation, so both yield the same type.
                    return new { success = isSuccess, outputPath, fileItem };
                }).ContinueWith(t =>
                {
                    // A converter that throws faults the task, and the file counts as failed.
                    var result = t.IsFaulted ? new { success = false, outputPath, fileItem } : t.Result;
                    // Whichever file finishes last sets this path.
                    this.OutputFilePath = result.outputPath;
                    if (result.success)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            result.fileItem.visiable = false; // 隐藏进度条
                            result.fileItem.Status = "已完成";
                        });
                        // Only successes count toward the limit.
                        if (!isVip) ConvertCount++;// 非VIP则计数加一
                    }
                    else
                    {
                        // Continuations may run at the same time on pool threads, so additions are
                        // serialized.
                        lock (errorFileList)
                        {
                            errorFileList.Add(result.fileItem.FilePath);
                        }
                        Dispatcher.Invoke(() =>
                        {
                            result.fileItem.visiable = false;
                            result.fileItem.Status = "转换失败";
                        });
                    }

                    // Each continuation gets a distinct count, so with 3 files only the one
                    // returning 3 ends the batch; reaching the limit of 5 also ends it.
                    if (Interlocked.Increment(ref completedFiles) == totalFiles || (!isVip && ConvertCount >= 5))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            // Saves the updated count and clears the running flag on the UI
                            // thread.
                            this._convertPage.setConvertCount(ConvertCount);
                            isConverting = false;
                            // The success window is modal and shows OutputFilePath; any failure
                            // opens the error window with the failed paths, non-modally.
                            if (errorFileList.Count == 0)
                            {
                                // 成功页面
                                SuccessWindow successWindow = new SuccessWindow(App.mainWindow, this.OutputFilePath);
                                successWindow.setSuccess();
                                successWindow.ShowDialog();
                            }
                            else
                            {
                                // 转换失败
                                ErrorWindow error = new ErrorWindow(App.mainWindow);
                                error.AddErrorItem("文件导出失败，请检查文件是否完整", errorFileList);
                                error.Show();
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 设置输出文件路径
        /// </summary>
        private void CmbItem_setOutputPath()
        {
            // The WinForms dialog is disposed when the using block ends.
            using (var folderDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // 设置对话框属性
                folderDialog.Description = "请选择一个文件夹";
                // Always opens at C:\, whatever OutputPath currently holds.
                folderDialog.SelectedPath = "C:\\"; // 初始路径
                folderDialog.ShowNewFolderButton = true; // 允许创建新文件夹

                // 显示对话框并处理结果
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // 获取用户选择的文件夹路径
                    string selectedFolderPath = folderDialog.SelectedPath;
                    // Only an OK result changes the path, to the tool's subfolder of the one
                    // picked: D:\Out gives D:\Out\全方位OFD转换器.
                    OutputPath = System.IO.Path.Combine(selectedFolderPath, "全方位OFD转换器");
                }
            }
        }

        // 改变保存文件路径
        private void cmbSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection is ignored.
            var selectItem = cmbFilePath.SelectedItem;
            if (selectItem == null)
                return;
            if (selectItem is ComboBoxItem item)
            {
                var tag = item.Tag?.ToString();
                switch (tag)
                {
                    case "OutputPath":
                        // Writes to OutputPath and shows the open-folder button.
                        bdrGoToOutputPath.Visibility = Visibility.Visible;
                        isSourcePath = false;
                        break;
                    case "SourcePath":
                        // Hides the open-folder button, since outputs go next to their sources.
                        bdrGoToOutputPath.Visibility = Visibility.Collapsed;
                        isSourcePath = true;
                        break;
                    case "CustomPath":
                        isSourcePath = false;
                        // Cancelling the dialog keeps the previous OutputPath.
                        CmbItem_setOutputPath();
                        bdrGoToOutputPath.Visibility = Visibility.Visible;
                        // Resetting to index 0 fires this handler again with the OutputPath tag.
                        cmbFilePath.SelectedIndex = 0;
                        break;
                }
            }
        }
    }
}
