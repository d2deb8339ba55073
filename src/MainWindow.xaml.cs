/*
 * A window whose constructor only loads its XAML-defined content.
 */
using System.Windows;

namespace Fendavex.EmailFile
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
