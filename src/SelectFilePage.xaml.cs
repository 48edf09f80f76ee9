/*
 * Drives a page where the user adds files or folders for conversion, passing each path on to the
 * ConvertPage given at construction. Drops arrive by two routes: WPF's own drag events on the
 * border, and a WpfDragHelper hooked into the host window's HwndSource once the page has loaded.
 * Both routes tell folders from files the same way and skip paths that exist as neither. Callers
 * use updateMaxSize and setOptionText to size the drop area and show the formats for the current
 * mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace OFD_Prisabex
{
    /// <summary>
    /// SelectFilePage.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFilePage : Page
    {
        /// <summary>
        /// The drag helper is attached in Page_Loaded rather than here, because the page must be
        /// inside a window before that window's HwndSource can be found.
        /// </summary>
        public SelectFilePage(ConvertPage convertPage)
        {
            InitializeComponent();
            _convertPage = convertPage;
            this.Loaded += Page_Loaded;
        }
        private ConvertPage _convertPage; // 添加成员变量
        WpfDragHelper _dragHelper = new WpfDragHelper();
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                // 获取 HwndSource
                HwndSource source = PresentationSource.FromVisual(window) as HwndSource;

                if (source != null)
                {
                    // 设置 WpfDragHelper
                    _dragHelper.HwndSource = source;
                    _dragHelper.AddHook();

                    // 订阅文件拖动事件
                    // The page loads again on each mode switch; one handler is kept.
                    _dragHelper.DragDrop -= DragHelper_DragDrop;
                    _dragHelper.DragDrop += DragHelper_DragDrop;
                }
            }
        }
        /// <summary>
        /// Handles drops caught through the window hook. DragAddFileEvent's second argument is true
        /// for a file and false for a folder, and paths that exist as neither are ignored without
        /// notice.
        /// </summary>
        private void DragHelper_DragDrop(object sender, EventArgs e)
        {
            foreach (var fileName in _dragHelper.DropFilePaths)
            {
                if (System.IO.Directory.Exists(fileName))
                {
                    // 是文件夹
                    _convertPage.DragAddFileEvent(fileName, false);
                }
                else if (System.IO.File.Exists(fileName))
                {
                    // 是文件
                    _convertPage.DragAddFileEvent(fileName, true);
                }
            }
        }
        /// <summary>
        /// Sets bdrAddFile to 70% of gridAddFile's rendered size, so an 800x500 grid gives a
        /// 560x350 border. Before layout, ActualWidth and ActualHeight are 0, which makes the
        /// border 0x0.
        /// </summary>
        public void updateMaxSize()
        {
            //获取 grid_addFile 实际尺寸
            double actualWidth = gridAddFile.ActualWidth;
            double actualHeight = gridAddFile.ActualHeight;

            //计算 bdr_addFile 的最大尺寸（为 grid_addFile 的 70%）
            double maxBorderWidth = actualWidth * 0.7;
            double maxBorderHeight = actualHeight * 0.7;

            bdrAddFile.Width = maxBorderWidth;
            bdrAddFile.Height = maxBorderHeight;
        }
        /// <summary>
        /// Options 1 to 4 pick the supported-format text for each conversion mode. Any other value
        /// leaves the current text unchanged.
        /// </summary>
        public void setOptionText(int option)
        {
            switch (option)
            {
                default:
                    break;
                case 1:
                    txtSupportOption.Text = "支持OFD格式转PDF、Word、TXT格式";
                    break;
                case 2:
                    txtSupportOption.Text = "支持PDF、Word、Excel、PPT、TXT格式转OFD格式";
                    break;
                case 3:
                    txtSupportOption.Text = "支持OFD转PNG、JPG格式";
                    break;
                case 4:
                    txtSupportOption.Text = "支持PNG、JPG、BMP、TIFF转OFD格式";
                    break;
            }
        }
        /// <summary>
        /// Shows the copy cursor only when the drag carries files, and marks the event handled so
        /// that other elements do not override the effect.
        /// </summary>
        private void Border_fileDragEvent(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Applies the same folder-or-file split as DragHelper_DragDrop, for drops delivered
        /// through WPF's own drag-and-drop events.
        /// </summary>
        private void Drop_FileDropAsync(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // 获取拖入的文件路径数组
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // 处理文件路径
                foreach (string fileName in files)
                {
                    if (System.IO.Directory.Exists(fileName))
                    {
                        // 是文件夹
                        _convertPage.DragAddFileEvent(fileName, false);
                    }
                    else if (System.IO.File.Exists(fileName))
                    {
                        // 是文件
                        _convertPage.DragAddFileEvent(fileName, true);
                    }
                }
            }
            e.Handled = true;
        }
        private void Border_AddFileClick(object sender, MouseButtonEventArgs e)
        {
            // Reuses ConvertPage's add-file click handler, passing null for both the sender and
            // the event arguments.
            _convertPage.Mouse_addFileClick(null,null);
        }
    }
}
