/*
 * Holds the list of files to convert to JPG or PNG images, either page by page or joined into long
 * images, and runs the conversions one file at a time. FileItems is bound through DataContext,
 * addFileItem keeps file paths unique, and the start button builds a chain where each file's
 * conversion runs on a background task whose continuation starts the next one, sending row updates
 * to the UI thread through Dispatcher.Invoke. The output type, long-image mode, orientation,
 * segment count, source-folder choice and OutputPath are set by the page's controls and read when
 * each file is converted. The isConverting flag is set for the whole chain and blocks deleting,
 * changing the output type and starting again.
 */
using OFD_Prisabex.StaticForm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WinForms = System.Windows.Forms;


namespace OFD_Prisabex
{
    /// <summary>
    /// ConvertFilePage3.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertFilePage3 : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Owner page, used to read and store the conversion count and to reset the view through
        /// clearAll when the list becomes empty.
        /// </summary>
        private ConvertPage _convertPage;
        private Border _currentBorder; // 记录当前选中 Border
        /// <summary>
        /// Set when a conversion starts and reset only by a cancelled dialog, the catch block, or
        /// the final UI callback of the chain.
        /// </summary>
        private bool isConverting = false;
        public bool isConvert()
        {
            return isConverting;
        }
        /// <summary>
        /// Raises PropertyChanged so bound controls refresh. It is set to a desktop subfolder in
        /// the constructor, to a chosen folder plus the converter's subfolder by the folder dialog,
        /// or by updateOutputPath.
        /// </summary>
        public string OutputPath
        {
            get { return _outputPath; }
            set
            {
                _outputPath = value;
                OnPropertyChanged(nameof(OutputPath));
            }
        }
        /// <summary>
        /// Passed to ConvertOfdToLongImage in long-image mode; the page-count combo box sets it to
        /// a value from 1 to 10.
        /// </summary>
        public int ConvertPageNum
        {
            get { return _convertPageNum; }
            set
            {
                _convertPageNum = value;
                OnPropertyChanged(nameof(ConvertPageNum));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public ObservableCollection<FileItem> FileItems { get; set; }
        public string _outputPath = "";
        /// <summary>
        /// Overwritten by every file's task, so after a batch it holds the path computed for the
        /// last file processed, which the success window receives.
        /// </summary>
        public string _outputFilePath = "";
        /// <summary>
        /// The conversion switch treats 1 as JPG and 2 as PNG; any other value converts nothing and
        /// leaves success true.
        /// </summary>
        private int _currentOption = -1; // 记录当前选中的输出格式
        private bool isLongImageMode = true; //长图（端）模式
        private bool isVerticalImageMode = true; //竖图模式
        private int _convertPageNum = 10; //长图模式连接长图端数
        /// <summary>
        /// When true, each output goes into its source file's own folder instead of OutputPath.
        /// </summary>
        private bool isSourcePath = false;
        public ConvertFilePage3(ConvertPage convertPage)
        {
            InitializeComponent();
            FileItems = new ObservableCollection<FileItem>();
            DataContext = this;
            // Runs each time the page raises Loaded, not just once.
            this.Loaded += (sender, e) => 
            {
                updateFileitems();
            };
            var desktopPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            OutputPath = System.IO.Path.Combine(desktopPath, "全方位OFD转换器");
            cmbFilePath.SelectedIndex = 0;
            cmbLongMode.SelectedIndex = 0;
            cmbConvertPageNum.SelectedIndex = 0;
            // JPG is the starting choice, so _currentOption is 1 and its inner marker gets the
            // same blue fill and mask animation that Border_OutputTypeClick gives a clicked
            // option.
            _currentBorder = bdrJpgOption;
            _currentOption = 1;
            // Expects the option Border to wrap a StackPanel whose first child is a Border; with
            // any other layout defaultBorder is null and the next line throws.
            Border defaultBorder = (bdrJpgOption.Child as StackPanel)?.Children[0] as Border;
            defaultBorder.Background = new SolidColorBrush(Colors.Blue);
            AnimateSelection(defaultBorder, true);
            _convertPage = convertPage;
        }
        public void updateFileitems()
        {

        }
        //清空文件item
        public void clearFile()
        {
            FileItems.Clear();
        }
        public bool IsHasFileItems()
        {
            if (FileItems.Count == 0)
            {
                return false;
            }
            return true;
        }
        //添加文件item
        public bool addFileItem(string path, string size)
        {
            if (!FileItems.Any(item => item.FilePath == path))
            {
                string name = Path.GetFileName(path);
                FileItems.Add(new FileItem
                {
                    FilePath = path,
                    FileName = name,
                    Size = size,
                    Status = "待处理"
                });
                return true;
            }
            return false;
        }
        //设置输出路径
        public void updateOutputPath(string path = "")
        {
            if (path == string.Empty && FileItems.Count != 0)
            {
                OutputPath = System.IO.Path.GetDirectoryName(FileItems[0].FilePath); 
            }
            else
            {
                OutputPath = path;
            }
        }


        // 悬停事件
        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Border border)
            {
                border.BorderBrush = new SolidColorBrush(Colors.Blue);
            }
        }

        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Border border)
            {
                border.BorderBrush = new SolidColorBrush(Colors.LightGray);
            }
        }


        //删除上传文件按钮
        private void Button_deleteItem(object sender, RoutedEventArgs e)
        {
            if (isConverting)
            {
                App.hint("正在转换中，请勿删除");
                return;
            }
            if (sender is Button selectedButton)
            {
               FileItem selectedItem = selectedButton.DataContext as FileItem;
                if (selectedItem != null)
                {
                    FileItems.Remove(selectedItem);
                }
            }
            // Runs for every click, so emptying the list always tells the owner page to clear its
            // state.
            if (!IsHasFileItems())
            {
                _convertPage.clearAll();
            }
        }

        //打开输出目录按钮
        private void Border_OpenOutputPathClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string path = OutputPath;
            if(Directory.Exists(path))
            {
                Process.Start("explorer.exe", $"\"{path}\"");
            }
            else if (File.Exists(path))
            {
                Process.Start("explorer.exe", $"/select,\"{path}\"");
            }
            else
            {
                return;
            }           
        }
        /// <summary>
        /// The check image inside bdrChooseLongImage is the only visual sign of the mode, so it is
        /// removed or rebuilt on each toggle.
        /// </summary>
        private void Border_OutputLongImageClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isLongImageMode)
            {
                isLongImageMode = false;
                bdrChooseLongImage.Child = null;
            }
            else
            {
                isLongImageMode = true;
                Image image = new Image();
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/gouxuan.png"));
                bdrChooseLongImage.Child = image;
            }
        }
        /// <summary>
        /// Replaces the target's content with a Grid holding a new white ellipse and animates its
        /// width and height from 0 to half the target's width when selected, or to 0 otherwise.
        /// With Width 20, the ellipse grows to 10 by 10 over 200 ms. Because each call starts from
        /// a new zero-size ellipse, a deselect simply clears the old mask. The target's child must
        /// be null or a Grid, or the cast yields null.
        /// </summary>
        private void AnimateSelection(Border target, bool isSelected)
        {
            var mask = new System.Windows.Shapes.Ellipse
            {
                Fill = System.Windows.Media.Brushes.White, // 内部背景色（与整体背景相同才会有融合效果）
                Width = 0,
                Height = 0,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            if (target.Child == null)
                target.Child = new Grid();
            var grid = target.Child as Grid;
            // Clearing first keeps a single mask per marker no matter how often it is selected.
            grid.Children.Clear();
            grid.Children.Add(mask);

            double targetSize = isSelected ? target.Width / 2 : 0;

            var animation = new DoubleAnimation
            {
                To = targetSize,
                Duration = TimeSpan.FromMilliseconds(200),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            mask.BeginAnimation(FrameworkElement.WidthProperty, animation);
            mask.BeginAnimation(FrameworkElement.HeightProperty, animation);
        }
        /// <summary>
        /// Ignored during a conversion. The Tag must parse as an integer; a tag other than 1 or 2
        /// still moves the highlight but leaves _currentOption unchanged.
        /// </summary>
        private void Border_OutputTypeClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isConverting) return;
            if (sender is Border border)
            {
                if (int.TryParse(border.Tag?.ToString(), out int optionNum))
                {
                    // 取消前一个选中的
                    var newBorder = (border.Child as StackPanel)?.Children[0] as Border;
                    if (newBorder == null) return;
                    // Clicking the option that is already selected skips the deselect and just
                    // replays the select animation.
                    if (_currentBorder != null && _currentBorder != border)
                    {
                        var oldBorder = (_currentBorder.Child as StackPanel)?.Children[0] as Border;
                        oldBorder.Background = new SolidColorBrush(Colors.White);
                        if (oldBorder != null)
                        {

                            AnimateSelection(oldBorder, false);
                        }
                    }
                    newBorder.Background = new SolidColorBrush(Colors.Blue);
                    AnimateSelection(newBorder, true);
                    _currentBorder = border;
                    switch (optionNum)
                    {
                        case 1:
                            _currentOption = 1;
                            break;
                        case 2:
                            _currentOption = 2;
                            break;
                    }
                }
            }
        }

        //开始转换按钮
        private void Button_startConvertAllAsync(object sender, RoutedEventArgs e)
        {
            if (isConverting)
            {
                App.hint("正在转换中，请勿重复操作");
                return;
            }
            isConverting = true;
            // When this returns false, the NoVIPWindow is shown, a cap of five counted conversions
            // applies, and successful files raise the count.
            bool isVip = _convertPage.IsNoVIPConvertCount();
            int ConvertCount = _convertPage.getConvertCount();

            if (!isVip)
            {
                var window = new NoVIPWindow(ConvertCount);
                // Cancelling the dialog ends here with nothing converted and the flag cleared.
                if (window.ShowDialog() == false)
                {
                    isConverting = false;
                    return;
                }
            }
            try
            {
                List<string> errorFileList = new List<string>();
                // Shared by every call of processNext through the closure; it advances once per
                // call, so items are taken in list order, each once.
                int index = 0;

                // 执行在 UI 线程的封装
                Action<Action> runOnUI = (action) => Dispatcher.Invoke(action);

                // Declared as null first so the lambda can refer to itself and start the next file
                // from its own continuation.
                Action processNext = null;
                processNext = () =>
                {
                    // Stops when all items are done or, when the count cap applies, when the count
                    // reaches 5. Starting at 3 with four files that all succeed, it stops after
                    // two, leaving the last two pending; failures don't raise the count.
                    if (index >= FileItems.Count || !isVip && ConvertCount >= 5)
                    {
                        _convertPage.setConvertCount(ConvertCount);
                        // 全部处理完成
                        runOnUI(() =>
                        {
                            // A batch stopped by the cap with no failures still shows the success
                            // window, with the last computed output path.
                            if (errorFileList.Count == 0)
                            {
                                SuccessWindow successWindow = new SuccessWindow(App.mainWindow, _outputFilePath);
                                successWindow.setSuccess();
                                successWindow.ShowDialog();
                            }
                            else
                            {
                                ErrorWindow errorWindow = new ErrorWindow((MainWindow)Application.Current.MainWindow);
                                errorWindow.AddErrorItem("文件导出失败，请检查文件是否完整", errorFileList);
                                errorWindow.Show();
                            }
                            // The flag is cleared only after ShowDialog returns, so the batch
                            // counts as running until the success window is closed; the error
                            // window is modeless, so that path clears it at once.
                            isConverting = false;
                        });
                        return;
                    }

                    FileItem fileItem = FileItems[index++];
                    runOnUI(() =>
                    {
                        fileItem.Status = "处理中";
                        fileItem.visiable = true;
                        fileItem.progress = 0;
                    });

                    string folder = Path.GetDirectoryName(fileItem.FilePath);
                    string fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileItem.FilePath);
                    string outputPath = string.Empty;
                    // Progress<T> posts each report to the SynchronizationContext that is current
                    // when it is created.
                    var progress = new Progress<int>(value =>
                    {
                        fileItem.progress = value;
                    });
                    // Custom and default outputs both use OutputPath; only the source-folder
                    // choice keeps the file's own folder.
                    if (!isSourcePath)
                    {
                        folder = OutputPath;
                    }
                    // The default and custom folders end in 全方位OFD转换器, which may not exist yet.
                    Directory.CreateDirectory(folder);
                    // Written by the background task and read by its continuation, which runs only
                    // after the task ends.
                    bool success = true;

                    // Runs the conversion off the UI thread so the window stays responsive.
                    Task.Factory.StartNew(() =>
                    {
                        // Path.Combine with a single argument returns it unchanged, so the path is
                        // built by string joining with this separator.
                        string separator = @"\";
                        switch (_currentOption)
                        {
                            case 1: // JPG
                                if (!isLongImageMode)
                                {
                                    success = ofdConverter.ConvertOfdToImage(fileItem.FilePath, "jpg", folder, progress, isVip);
                                    // The path is guessed, not reported by the converter: first
                                    // folder\name.jpg, and if that doesn't exist,
                                    // folder\name_1.jpg, which is used whether or not it exists.
                                    outputPath = Path.Combine(folder + separator + fileNameWithoutExt + ".jpg");
                                    if (!File.Exists(outputPath))
                                    {
                                        outputPath = Path.Combine(folder + separator + fileNameWithoutExt + "_1.jpg");
                                    }
                                }
                                else
                                {
                                    // Long-image mode also passes the orientation and the segment
                                    // count chosen in the combo boxes.
                                    success = ofdConverter.ConvertOfdToLongImage(fileItem.FilePath, "jpg", folder, isVerticalImageMode, ConvertPageNum, progress, isVip);
                                    outputPath = Path.Combine(folder + separator + fileNameWithoutExt + ".jpg");
                                    if (!File.Exists(outputPath))
                                    {
                                        outputPath = Path.Combine(folder + separator + fileNameWithoutExt + "_1.jpg");
                                    }
                                }
                                break;
                            case 2: // PNG
                                if (!isLongImageMode)
                                {
                                    success = ofdConverter.ConvertOfdToImage(fileItem.FilePath, "png", folder, progress, isVip);
                                    outputPath = Path.Combine(folder + separator + fileNameWithoutExt + ".png");
                                    if (!File.Exists(outputPath))
                                    {
                                        outputPath = Path.Combine(folder + separator + fileNameWithoutExt + "_1.png");
                                    }
                                }
                                else
                                {
                                    success = ofdConverter.ConvertOfdToLongImage(fileItem.FilePath, "png", folder, isVerticalImageMode, ConvertPageNum, progress, isVip);
                                    outputPath = Path.Combine(folder + separator + fileNameWithoutExt + ".png");
                                    if (!File.Exists(outputPath))
                                    {
                                        outputPath = Path.Combine(folder + separator + fileNameWithoutExt + "_1.png");
                                    }
                                }
                                break;
                        }
                        _outputFilePath = outputPath;
                        if (!success)
                        {
                            // Only one task runs at a time, since the next starts from this task's
                            // continuation, so adds to this list never overlap.
                            errorFileList.Add(fileItem.FilePath);
                        }
                    }).ContinueWith(t =>
                    {
                        // A converter that throws faults the task before success is set and the
                        // file is listed.
                        if (t.IsFaulted)
                        {
                            success = false;
                            errorFileList.Add(fileItem.FilePath);
                        }
                        // With default ContinueWith options this runs after success, failure or a
                        // fault alike, so the chain always moves on.
                        if (success)
                        {
                            runOnUI(() =>
                            {
                                fileItem.visiable = false;
                                fileItem.Status = "已完成";
                            });
                            // Only successful files raise the count that the cap in the stop check
                            // uses.
                            if (!isVip)
                            {
                                ConvertCount++;
                            }
                        }
                        else
                        {
                            runOnUI(() =>
                            {
                                fileItem.visiable = false;
                                fileItem.Status = "转换失败";
                            });
                        }
                        // processNext only schedules a task and returns, so the chain does not
                        // deepen the call stack.
                        processNext(); // 继续递归
                    });
                };

                // The first call runs on the UI thread, and later calls run from task
                // continuations.
                processNext(); // 启动队列处理
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                isConverting = false;
            }
        }

        //选择自定义输出文件夹
        private void CmbItem_setOutputPath()
        {
            using (var folderDialog = new WinForms.FolderBrowserDialog())
            {
                folderDialog.Description = "请选择一个文件夹";
                folderDialog.SelectedPath = "C:\\";
                folderDialog.ShowNewFolderButton = true;

                WinForms.DialogResult result = folderDialog.ShowDialog();

                if (result == WinForms.DialogResult.OK)
                {
                    string selectedPath = folderDialog.SelectedPath;
                    // The converter's own subfolder is appended to the chosen path.
                    OutputPath = Path.Combine(selectedPath, "全方位OFD转换器");
                }
            }
        }
        /// <summary>
        /// Tags "1" to "10" map to the same number; any other tag keeps the current value.
        /// </summary>
        private void cmbConvertPageNumChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbConvertPageNum.SelectedItem is ComboBoxItem item)
            {
                string value = item.Tag as string;
                switch (value)
                {
                    case "1":
                        ConvertPageNum = 1;
                        break;
                    case "2":
                        ConvertPageNum = 2;
                        break;
                    case "3":
                        ConvertPageNum = 3;
                        break;
                    case "4":
                        ConvertPageNum = 4;
                        break;
                    case "5":
                        ConvertPageNum = 5;
                        break;
                    case "6":
                        ConvertPageNum = 6;
                        break;
                    case "7":
                        ConvertPageNum = 7;
                        break;
                    case "8":
                        ConvertPageNum = 8;
                        break;
                    case "9":
                        ConvertPageNum = 9;
                        break;
                    case "10":
                        ConvertPageNum = 10;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// For the custom choice the folder dialog opens, then the selection returns to the first
        /// entry, which raises this handler again with that entry's tag.
        /// </summary>
        private void cmbSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbFilePath.SelectedItem is ComboBoxItem item)
            {
                string value = item.Tag as string;
                switch (value)
                {
                    case "OutputPath":
                        bdrGoToOutputPath.Visibility = Visibility.Visible;
                        isSourcePath = false;
                        break;
                    case "SourcePath":
                        bdrGoToOutputPath.Visibility = Visibility.Collapsed;
                        isSourcePath = true;
                        break;
                    case "CustomPath":
                        isSourcePath = false;
                        bdrGoToOutputPath.Visibility = Visibility.Visible;
                        CmbItem_setOutputPath();
                        cmbFilePath.SelectedIndex = 0;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Orientation only affects long-image mode, where it is passed to ConvertOfdToLongImage.
        /// </summary>
        private void cmbLongModeChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbLongMode.SelectedItem is ComboBoxItem item)
            {
                string value = item.Tag as string;
                switch (value)
                {
                    case "Vertical":
                        isVerticalImageMode = true;
                        break;
                    case "Horizontal":
                        isVerticalImageMode = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Row model for the file list. Status, progress and visiable raise PropertyChanged only
        /// when the value really changes, so repeated equal progress reports don't refresh the row;
        /// the path, name and size are set once when the row is added.
        /// </summary>
        public class FileItem : INotifyPropertyChanged
        {
            private string _status;
            private int _progress;
            private bool _visiable;

            public string FilePath { get; set; }
            public string FileName { get; set; }
            public string Size { get; set; }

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

            public bool visiable
            {
                get { return _visiable; }
                set
                {
                    if (_visiable != value)
                    {
                        _visiable = value;
                        OnPropertyChanged(nameof(visiable));
                    }
                }
            }

            public string Status
            {
                get { return _status; }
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
    }
}
