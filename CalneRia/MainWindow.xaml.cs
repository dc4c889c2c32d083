/*
 * A WPF window whose content and layout come from its XAML, loaded by InitializeComponent.
 */
using System.Windows;

namespace CalneRia
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
