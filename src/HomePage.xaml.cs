/*
 * Home page whose cards send the user into a conversion mode: a click on a card Border switches
 * the main window to page 2 and passes the mode number parsed from that Border's Name. Hovering a
 * card Grid raises the opacity of its directly nested Grids tagged "Grid" and puts a drop shadow
 * on its parent Border; leaving restores half opacity and removes the shadow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OFD_Prisabex
{
    /// <summary>
    /// HomePage.xaml 的交互逻辑
    /// </summary>
    public partial class HomePage : Page
    {
        MainWindow _mainWindow;

        public HomePage(MainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
        }

        private void Button_convert(object sender, MouseButtonEventArgs e)
        {
            // The handler must be attached to a Border, since the Border's Name supplies the mode
            // number.
            Border clickBorder = sender as Border;

            _mainWindow.setPage(2);

            int number = App.ExtractNumberFromButtonName(clickBorder.Name);
            _mainWindow.setOption(number);
        }

        private void SetOpacityForTaggedElements(DependencyObject parent, double opacity)
        {
            // Only direct visual children are visited, so tagged Grids nested deeper keep their
            // opacity.
            int childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is Grid grid && grid.Tag != null && grid.Tag.ToString() == "Grid")
                {
                    grid.Opacity = opacity;
                }
            }
        }

        private void Mouse_Enter(object sender, MouseEventArgs e)
        {
            DependencyObject card = sender as DependencyObject;
            if (card != null)
            {
                SetOpacityForTaggedElements(card, 1);
            }

            // The hard cast requires sender to be a Grid; the shadow goes on the Grid's parent
            // only when that parent is a Border.
            Border border = ((Grid)sender).Parent as Border;
            if (border != null)
            {
                System.Windows.Media.Effects.DropShadowEffect dropShadowEffect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    BlurRadius = 10,
                    ShadowDepth = 5,
                    Direction = 320,
                    Color = System.Windows.Media.Colors.Black,
                    Opacity = 0.5,
                };

                border.Effect = dropShadowEffect;
            }
        }

        private void Mouse_Leave(object sender, MouseEventArgs e)
        {
            DependencyObject card = sender as DependencyObject;
            if (card != null)
            {
                // 0.5 is the resting opacity that Mouse_Enter lifts to 1.
                SetOpacityForTaggedElements(card, 0.5);
            }

            Border border = ((Grid)sender).Parent as Border;
            if (border != null)
            {
                border.Effect = null;
            }
        }
    }
}
