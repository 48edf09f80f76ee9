/*
 * Hosts the file-import area for one of four conversion modes. The mode number, set by an option
 * button or by setSelectedOption, fixes which extensions are accepted and which of four list pages
 * receives files. Files come in through a multi-select file dialog, through a folder dialog that
 * searches subfolders, or by drag and drop. Each accepted path goes through addFile, which formats
 * its size, hands it to that mode's list page and then swaps FileFrame from the select page to the
 * list page once it holds items. Unsupported and refused paths are gathered and reported in one
 * error window, and a conversion counter is mirrored to the current user's registry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using Microsoft.Win32;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace OFD_Prisabex
{
    /// <summary>
    /// ConvertPage.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertPage : Page
    {
        /// <summary>
        /// Owner passed to the error windows; the hint windows use App.mainWindow instead.
        /// </summary>
        private MainWindow _mainWindow;
        /// <summary>
        /// The option button currently highlighted; it is null until the first option click, and a
        /// click on this same button is ignored.
        /// </summary>
        private Button _btnCurrentOption;
        /// <summary>
        /// Shown in FileFrame whenever no list page is showing; created once in the constructor and
        /// reused.
        /// </summary>
        private SelectFilePage _selectedPage;
        /// <summary>
        /// One list page per mode, 1 to 4, each created once and kept, so a mode's files stay in
        /// memory while this page lives; within this class they are emptied only through clearAll.
        /// </summary>
        private ConvertFilePage _convertFilePage;
        private ConvertFilePage2 _convertFilePage2;
        private ConvertFilePage3 _convertFilePage3;
        private ConvertFilePage4 _convertFilePage4;
        /// <summary>
        /// -1 means no mode chosen yet; HasFile throws for it, and the other switch statements fall
        /// through without doing anything.
        /// </summary>
        private int _selectedOption = -1;
        /// <summary>
        /// Extensions are stored with their leading dot and compared case-insensitively, so ".OFD"
        /// matches ".ofd"; an empty set makes IsAcceptedFile accept every file.
        /// </summary>
        private HashSet<string> _acceptFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Starts at 5 but is replaced by the registry value in the constructor, which is 0 when
        /// nothing has been stored.
        /// </summary>
        public int convertCount = 5;
        /// <summary>
        /// 向注册表保存int型
        /// </summary>
        /// <param name="value"></param>
        public void SaveIntToRegistry(int value)
        {
            // 打开或创建一个注册表键
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\OFD_Prisabex");

            // CreateSubKey opens or creates the key under HKEY_CURRENT_USER with write access, so
            // the first save also creates the key; the value is written as a 32-bit DWORD named
            // ConvertCount.
            if (key != null)
            {
                // 保存 Int 类型值
                key.SetValue("ConvertCount", value, RegistryValueKind.DWord);
                key.Close();
            }
        }

        /// <summary>
        /// 注册表读取int型
        /// </summary>
        /// <returns></returns>
        public int LoadIntFromRegistry()
        {
            // OpenSubKey opens the key read-only and returns null when it does not exist yet, for
            // example before the first SaveIntToRegistry call; that case returns 0.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\OFD_Prisabex");

            if (key != null)
            {
                // 读取 Int 类型值 
                object value = key.GetValue("ConvertCount", 0);  //默认为0
                // If the key exists but has no ConvertCount value, GetValue yields the supplied
                // default 0, so both missing cases end as 0.
                key.Close();

                // 将获取的值转换为 Int 类型 
                return Convert.ToInt32(value);
            }

            return 0; // 默认值
        }

        /// <summary>
        /// 检查是否达到最大转化次数
        /// </summary>
        /// <returns></returns>
        public bool IsNoVIPConvertCount()
        {
            bool noVip = false;

            try
            {
                // Returns true only when UserConfig exists and its isreg field equals 1; a null
                // config or any other isreg value gives false.
                if (AssemblyInfoHelpBase.UserConfig == null || AssemblyInfoHelpBase.UserConfig.isreg != 1)
                {
                    noVip = false;
                }
                else
                {
                    noVip = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading the config is logged and treated as false.
                App.LogException(ex);
                noVip = false;
            }

            return noVip;
        }

        /// <summary>
        /// 获取转换次数
        /// </summary>
        /// <returns></returns>
        public int getConvertCount()
        {
            return convertCount;
        }

        /// <summary>
        /// 设置转换次数
        /// </summary>
        public void setConvertCount(int count)
        {
            // Each set writes straight to the registry, so the count outlives the process; for
            // example setConvertCount(3) stores DWORD 3, and the next constructor call loads 3.
            convertCount = count;
            SaveIntToRegistry(convertCount);  //将转化次数保存至注册表中
        }

        /// <summary>
        /// 页面构造
        /// </summary>
        public ConvertPage(MainWindow mainWindow)
        {
            InitializeComponent();

            // All four list pages receive this page so they can call back into it, and they exist
            // before any mode is chosen.
            _convertFilePage = new ConvertFilePage(this);
            _convertFilePage2 = new ConvertFilePage2(this);
            _convertFilePage3 = new ConvertFilePage3(this);
            _convertFilePage4 = new ConvertFilePage4(this);

            _selectedPage = new SelectFilePage(this);
            _mainWindow = mainWindow;

            // 从注册表读取转换次数
            convertCount = LoadIntFromRegistry();

            // Loaded can fire again whenever the page is put back into a visual tree, and each
            // time the frame returns to the select page; hiding the delete-all border last
            // overrides the Visible set by setSelectFilePage.
            this.Loaded += (sender, e) =>
            {
                setSelectFilePage();

                updateMaxSize();

                bdrDeleteAll.Visibility = Visibility.Hidden;
            };

        }

        public void updateMaxSize()
        {
            // Only forwards to the select page, which does the actual work.
            _selectedPage.updateMaxSize();
        }

        public void setSelectFilePage()
        {
            // Swaps the frame back to the select page without clearing any list; callers such as
            // clearAll empty the list first.
            FileFrame.Content = _selectedPage;
            bdrDeleteAll.Visibility = Visibility.Visible;

            // Called on every load and mode switch; the handler is kept once.
            FileFrame.SizeChanged -= FileFrame_SizeChanged;
            FileFrame.SizeChanged += FileFrame_SizeChanged;
        }

        private void FileFrame_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// 设置转换功能
        /// </summary>
        /// <param name="option"></param>
        public void setSelectedOption(int option)
        {
            // Only the accepted extensions change here; button styling and list clearing happen in
            // Button_convertOptionClick.
            _selectedOption = option;

            // Modes 1 and 3 accept the same single extension; a number outside 1 to 4 leaves the
            // previous mode's set in place.
            switch (_selectedOption)
            {
                case 1://OFD转换
                    _acceptFiles.Clear();
                    _acceptFiles.UnionWith(new[] { ".ofd" });
                    break;
                case 2://OFD生成
                    _acceptFiles.Clear();
                    _acceptFiles.UnionWith(new[] { ".pdf", ".docx", ".xlsx", ".ppt", ".txt" });
                    break;
                case 3://OFD其他
                    _acceptFiles.Clear();
                    _acceptFiles.UnionWith(new[] { ".ofd" });
                    break;
                case 4://图片转OFD
                    _acceptFiles.Clear();
                    _acceptFiles.UnionWith(new[] { ".png", ".jpg", ".bmp", ".tiff" });
                    break;
            }
        }

        public void setOptionButton()
        {
            // Replays a click on the button for the stored mode, so styling, list clearing and the
            // select page follow; with no mode chosen nothing happens, and if that button is
            // already current the click handler returns at once.
            switch (_selectedOption)
            {
                default:
                    return;
                case 1:
                    Button_convertOptionClick(btnOption1, new RoutedEventArgs());
                    break;
                case 2:
                    Button_convertOptionClick(btnOption2, new RoutedEventArgs());
                    break;
                case 3:
                    Button_convertOptionClick(btnOption3, new RoutedEventArgs());
                    break;
                case 4:
                    Button_convertOptionClick(btnOption4, new RoutedEventArgs());
                    break;
            }
        }

        private void Button_convertOptionClick(object sender, RoutedEventArgs e)
        {
            Button clickButton = (Button)sender;
            // Clicking the highlighted button again does nothing, so no list is cleared.
            if (clickButton == _btnCurrentOption)
            {
                return;
            }

            // Confirmation is asked only while a list page is showing; any dialog result other
            // than true, such as cancel or closing the window, keeps the current mode.
            if (FileFrame.Content != _selectedPage)
            {
                // 创建并配置窗口
                HintWindow hintWindow = new HintWindow(App.mainWindow);
                // 显示窗口并检查结果
                bool? result = hintWindow.ShowDialog();

                if (result != true)
                {
                    return;
                }
            }

            // Only direct children of the StackPanel are visited; nested elements keep their
            // brush.
            Action<StackPanel, Color> setTextBlockColor = delegate (StackPanel stack, Color color)
            {
                foreach (var child in stack.Children)
                {
                    // 检查子元素是否是 TextBlock (由于图标都是Path)
                    if (child is TextBlock textBlock)
                    {
                        // 修改 TextBlock 的 Foreground 为指定颜色
                        textBlock.Foreground = new SolidColorBrush(color);
                    }
                }
            };

            if (_btnCurrentOption != null)
            {
                // The previous button goes back to a transparent background and black text; its
                // Content must be a StackPanel, or the cast throws.
                StackPanel currentStack = (StackPanel)_btnCurrentOption.Content;
                _btnCurrentOption.Background = new SolidColorBrush(Colors.Transparent);
                setTextBlockColor(currentStack, Colors.Black);
            }

            // The new button gets the two highlight colours before it becomes the current button.
            clickButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8EFF6"));
            StackPanel stackPanel = (StackPanel)clickButton.Content;
            setTextBlockColor(stackPanel, (Color)ColorConverter.ConvertFromString("#357EF7"));

            _btnCurrentOption = clickButton;
            // The mode number is parsed from the button's Name, and the switch statements in this
            // class only know the numbers 1 to 4.
            int option = App.ExtractNumberFromButtonName(clickButton.Name);

            setSelectedOption(option);

            if (_selectedPage != null)
            {
                _selectedPage.setOptionText(_selectedOption);
            }

            // Runs after setSelectedOption, so it empties the list of the newly chosen mode and
            // shows the select page; the next line repeats that frame swap.
            clearAll();

            setSelectFilePage();
        }

        public bool HasFile()
        {
            // Requires a mode from 1 to 4; with -1 or any other number it throws
            // ArgumentException, which reaches every caller of setConvertFilePage.
            switch (_selectedOption)
            {
                case 1:
                    return _convertFilePage.IsHasFileItems();
                case 2:
                    return _convertFilePage2.IsHasFileItems();
                case 3:
                    return _convertFilePage3.IsHasFileItems();
                case 4:
                    return _convertFilePage4.IsHasFileItems();
                default:
                    throw new ArgumentException($"无效的选项编号：{_selectedOption}");
            }
        }

        public void setConvertFilePage(int page)  //设置界面内容
        {
            // Returns early while the selected mode's list is empty, leaving the current frame
            // content as it is; HasFile checks _selectedOption, while the switch below checks the
            // page passed in, so each case tests its own list again.
            if (!HasFile())
            {
                return;
            }
            // Dispatcher.Invoke runs the swap synchronously on the page's UI thread, so this
            // method can also be called from another thread; an exception thrown inside comes back
            // to the caller.
            this.Dispatcher.Invoke(new Action(() =>
            {
               switch (page)  //设置转换方式   1为OFD转换  2为OFD生成  3为OFD其他  4为图片生成OFD
                {
                    case 1:  //OFD转换
                        if (!_convertFilePage.IsHasFileItems())
                        {
                            return;
                        }

                        FileFrame.Content = _convertFilePage;
                        break;
                    case 2:  //OFD生成
                        if (!_convertFilePage2.IsHasFileItems())
                        {
                            return;
                        }

                        FileFrame.Content = _convertFilePage2;
                        break;
                    case 3:  //OFD其他
                        if (!_convertFilePage3.IsHasFileItems())
                        {
                            return;
                        }

                        FileFrame.Content = _convertFilePage3;
                        break;
                    case 4:  //图片生成OFD
                        if (!_convertFilePage4.IsHasFileItems())
                        {
                            return;
                        }

                        FileFrame.Content = _convertFilePage4;
                        break;

                    // A page number outside 1 to 4 can only get here when HasFile passed, that is,
                    // when page differs from a valid _selectedOption that has files.
                    default:
                        throw new ArgumentException();
                 }
            }));
        }

        /// <summary>
        /// 添加文件至列表
        /// </summary>
        /// <param name="selectedFilePath"></param>
        /// <returns></returns>
        public bool addFile(string selectedFilePath)
        {
            // Size stays empty when the file does not exist, but the path is still handed to the
            // list page.
            string size = string.Empty;
            // 判断文件是否存在
            if (System.IO.File.Exists(selectedFilePath))
            {
                System.IO.FileInfo file = new System.IO.FileInfo(selectedFilePath);
                // Sizes use binary units: 524288 bytes gives 512.00 KB, while 3145728 bytes gives
                // mb = 3 and shows 3.00 MB; anything under 1048576 bytes is shown in KB.
                double kb = file.Length / 1024.0;  // kb
                double mb = kb / 1024.0;  // mb

                if (mb < 1)
                {
                    size = $"{kb:F2} KB";  // kb
                }
                else
                {
                    size = $"{mb:F2} MB";  // mb
                }
            }

            // added stays false for a mode outside 1 to 4; otherwise it is the list page's answer,
            // and the dialog callers treat false as a duplicate.
            bool added = false;
            switch(_selectedOption)
            {
                case 1:
                    added = _convertFilePage.addFileItem(selectedFilePath, size);
                    break;
                case 2:
                    added = _convertFilePage2.addFileItem(selectedFilePath, size);
                    break;
                case 3:
                    added = _convertFilePage3.addFileItem(selectedFilePath, size);
                    break;
                case 4:
                    added = _convertFilePage4.addFileItem(selectedFilePath, size);
                    break;
            }

            // The delete-all border is shown and the frame switched after every single add, even
            // when the add was refused.
            bdrDeleteAll.Visibility = Visibility.Visible;

            setConvertFilePage(_selectedOption);

            return added;
        }

        public void Mouse_addFileClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = true; // 允许多选
                openFileDialog.RestoreDirectory = true;
                // FilterIndex is 1-based, so the combined entry inserted at the front of the
                // filter list is the one selected first.
                openFileDialog.FilterIndex = 1;  //首先显示跳转的文件格式

                // Builds one combined entry, one entry per extension and a catch-all entry; for
                // the set {".ofd"} the filter becomes "file (*.ofd)|*.ofd|OFD files
                // (*.ofd)|*.ofd|All Files (*.*)|*.*".
                if (_acceptFiles != null && _acceptFiles.Count > 0)
                {
                    List<string> filters = new List<string>();
                    string fileExtensions = "";
                    foreach (var f in _acceptFiles)
                    {
                        string extension = f.TrimStart('.').ToLower();  //将点去除并设置为小写
                        string description = extension.ToUpper() + " files";
                        filters.Add(description + " (*." + extension + ")|*." + extension);
                        fileExtensions += "*." + extension + ";";
                    }

                    // 正确的末尾处理
                    if (fileExtensions.EndsWith(";"))
                    {
                        // Drops the separator the loop leaves at the end, so "*.ofd;" becomes
                        // "*.ofd".
                        fileExtensions = fileExtensions.Substring(0, fileExtensions.Length - 1);
                    }

                    filters.Insert(0, "file (" + fileExtensions + ")|" + fileExtensions);
                    // The catch-all lets the user pick any file; such files are then sorted out by
                    // IsAcceptedFile and listed as unsupported.
                    filters.Add("All Files (*.*)|*.*");

                    openFileDialog.Filter = string.Join("|", filters.ToArray());
                }
                else
                {
                    openFileDialog.Filter = "All Files (*.*)|*.*";
                }

                // Cancel or close returns without touching any list.
                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    openFileDialog.Dispose();
                    return;
                }

                string[] files = openFileDialog.FileNames;

                // 遍历获取到的文件列表
                List<string> noAcceptFiles = new List<string>();
                List<string> overlapFiles = new List<string>();
                // Each path is checked by extension first; accepted ones go through addFile one at
                // a time, which also switches the frame, and a false result is recorded as a
                // duplicate.
                foreach (var filePath in files)
                {
                    if (IsAcceptedFile(filePath))
                    {
                        if (!addFile(filePath))
                        {
                            overlapFiles.Add(filePath);
                        }
                        // Blocks the UI thread for 10 ms per accepted file, so 50 files take at
                        // least half a second.
                        Thread.Sleep(10);
                    }
                    else
                    {
                        noAcceptFiles.Add(filePath);
                    }
                }


                // One error window collects both groups and is shown only when at least one group
                // has entries.
                ErrorWindow errorWindow = new ErrorWindow(_mainWindow);
                if (noAcceptFiles.Count > 0)
                {
                    errorWindow.AddErrorItem("当前功能不支持该格式", noAcceptFiles);
                }

                if (overlapFiles.Count > 0)
                {
                    errorWindow.AddErrorItem("文件重复导入", overlapFiles);
                }

                if (noAcceptFiles.Count > 0 || overlapFiles.Count > 0)
                {
                    errorWindow.ShowOverlay();
                    errorWindow.ShowDialog();
                }

                openFileDialog.Dispose();
            }
            catch (Exception ex)
            {
                // Any exception is only logged here, including the ArgumentException from HasFile
                // when no mode is chosen.
                App.LogException(ex);
            }
        }

        private void Mouse_addDirClick(object sender, MouseButtonEventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = "请选择一个文件夹";
            folderBrowserDialog.SelectedPath = @"C:\"; // 默认路径
            folderBrowserDialog.ShowNewFolderButton = true; // 显示创建新文件夹

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Searches every subfolder; a folder holding only nested files is still imported.
                // A subfolder that can't be read, as in C:\, stops the search and leaves files null.
                string[] files = null;
                try
                {
                    files = Directory.GetFiles(folderBrowserDialog.SelectedPath, "*", SearchOption.AllDirectories);
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Only this exception type is caught; any other exception passes out of the
                    // click handler.
                    App.LogException(ex);
                }

                // A folder with no files at all, or one that can't be read, gets a notice; a folder
                // whose files are all unsupported goes to the error window instead.
                if(files == null || files.Length == 0)  //不存在文件时弹出提示
                {
                    // The hint has only an OK button, and the folder dialog is disposed before the
                    // early return.
                    HintWindow hint = new HintWindow(App.mainWindow);

                    hint.setMessage("无法导入空文件，请检查文件夹内容");
                    hint.hideCancelButton();
                    hint.ShowDialog();

                    folderBrowserDialog.Dispose();
                    return;
                }

                // 遍历获取到的文件列表
                List<string> noAcceptFiles = new List<string>();
                List<string> overlapFiles = new List<string>();
                // Uses the same sorting as the file-dialog path: unsupported extensions and
                // refused adds are gathered for one error window.
                foreach (var filePath in files)
                {
                    if (IsAcceptedFile(filePath))
                    {
                        if (!addFile(filePath))
                        {
                            overlapFiles.Add(filePath);
                        }
                        Thread.Sleep(10);
                    }
                    else
                    {
                        noAcceptFiles.Add(filePath);
                    }
                }


                ErrorWindow errorWindow = new ErrorWindow(_mainWindow);
                if (noAcceptFiles.Count > 0)
                {
                    errorWindow.AddErrorItem("当前功能不支持该格式", noAcceptFiles);
                }

                if (overlapFiles.Count > 0)
                {
                    errorWindow.AddErrorItem("文件重复导入", overlapFiles);
                }

                if (noAcceptFiles.Count > 0 || overlapFiles.Count > 0)
                {
                    errorWindow.ShowOverlay();
                    errorWindow.ShowDialog();
                }

                // Runs even when nothing was added; setConvertFilePage then leaves the frame as it
                // is because HasFile is false, or throws if no mode is chosen.
                bdrDeleteAll.Visibility = Visibility.Visible;
                setConvertFilePage(_selectedOption);
            }

            folderBrowserDialog.Dispose();
        }

        public void clearAll()
        {
            // Only the current mode's list is emptied; the other three pages keep their files.
            switch (_selectedOption)
            {
                case 1:
                    _convertFilePage.clearFile();
                    break;
                case 2:
                    _convertFilePage2.clearFile();
                    break;
                case 3:
                    _convertFilePage3.clearFile();
                    break;
                case 4:
                    _convertFilePage4.clearFile();
                    break;
            }

            bdrDeleteAll.Visibility = Visibility.Hidden;

            setSelectFilePage();
        }

        public void Mouse_deleteAll(object sender, MouseButtonEventArgs e)
        {
            bool isConverting = false;

            // Asks the current mode's page whether a conversion is running; with no mode chosen,
            // isConverting stays false.
            switch (_selectedOption)
            {
                case 1:
                    isConverting = _convertFilePage.isConvert();
                    break;
                case 2:
                    isConverting = _convertFilePage2.isConvert();
                    break;
                case 3:
                    isConverting = _convertFilePage3.isConvert();
                    break;
                case 4:
                    isConverting = _convertFilePage4.isConvert();
                    break;
            }

            // While a conversion is running, only an OK notice is shown and the list is kept.
            if (isConverting)
            {
                HintWindow hint = new HintWindow(App.mainWindow);

                hint.hideCancelButton();
                hint.setMessage("正在转换中，请勿删除文件列表避免文件损坏");
                hint.ShowDialog();
                return;
            }

            HintWindow hintWindow = new HintWindow(App.mainWindow);

            hintWindow.setMessage("是否从列表中删除所有文件?");
            bool? result = hintWindow.ShowDialog();

            // Only an explicit false cancels; true and a null result both go on to clear the list.
            if (result == false) return;

            clearAll();
        }

        private bool IsAcceptedFile(string filePath)   //检查文件格式是否合法
        {
            // With no mode chosen the set is empty, so every path passes.
            if (_acceptFiles == null || _acceptFiles.Count == 0)
            {
                return true;
            }

            // GetExtension keeps the dot and takes only the last one, so "a.b.JPG" gives ".JPG",
            // which matches case-insensitively; a name without an extension never matches a
            // non-empty set.
            string fileExtension = Path.GetExtension(filePath);
            return _acceptFiles.Contains(fileExtension);
        }

        public void DragAddFileEvent(string path, bool isFile)  //拖动文件添加至列表
        {
            // A folder drop, where isFile is false, adds nothing here and only runs the frame
            // switch below.
            if (isFile)  //文件
            {
                // 文件逻辑
                if (IsAcceptedFile(path))  //添加到列表
                {
                    // The result of addFile is not checked, so a duplicate drop shows no error
                    // window.
                    addFile(path);
                }
                else  //显示错误弹窗
                {
                    ErrorWindow errorWindow = new ErrorWindow(_mainWindow);
                    List<string> filePaths = new List<string>();

                    filePaths.Add(path);
                    errorWindow.AddErrorItem("当前功能无法处理该格式的文件", filePaths);
                    // The method returns before the frame switch, so a rejected drop leaves the
                    // frame unchanged.
                    errorWindow.ShowDialog();
                    return;
                }
            }

            // Runs the switch synchronously on the application's UI thread; for an accepted file,
            // addFile has already made the same call.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                setConvertFilePage(_selectedOption);
            }));
        }
    }
}
