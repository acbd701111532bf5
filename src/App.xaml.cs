using System.Windows;

namespace EMAILV2
{
    public partial class App : Application
    {
    }
}
