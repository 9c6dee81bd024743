using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace ObvoTra.X7
{
    /// <summary>
    /// MacroListEdit_new.xaml 的互動邏輯
    /// </summary>
    public partial class MacroListEdit_new : UserControl
    {
        public MacroListEdit_new()
        {
            InitializeComponent();
        }
    }
}
