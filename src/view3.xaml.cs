/*
 * Window with no behaviour beyond the content its XAML defines.
 */
using System.Windows;

namespace ObvoTra
{
    public partial class view3 : Window
    {
        public view3()
        {
            InitializeComponent();
        }
    }
}
