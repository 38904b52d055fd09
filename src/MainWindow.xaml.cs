using System.Windows;

namespace ValreVio
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// An empty window that holds no logic of its own.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
