using System.Windows;

namespace Fendavex.EmailFile
{
    public partial class App : Application
    {
    }
}
