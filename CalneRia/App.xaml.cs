using System.Windows;

namespace CalneRia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>

    public partial class App : Application
        {
         }
}
