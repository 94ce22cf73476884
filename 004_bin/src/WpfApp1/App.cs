/*
 * Bare WPF Application subclass whose empty constructor adds nothing to Application.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfApp1
{
    public class App : Application
    {
        public App()
        {
        }
    }
}
