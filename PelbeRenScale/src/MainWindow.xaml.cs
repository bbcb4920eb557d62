using System.Windows;
using DRADEVO.Base;

namespace PelbeRenScale
{
    /// <summary>
    /// The window every module's view shows in: a view shows itself by becoming its content,
    /// with MainWindow.ShowView(this).
    /// </summary>
    public partial class MainWindow : Window
    {
        private IModuleManager moduleManager;

        public MainWindow()
        {
            InitializeComponent();
        }

        public static void ShowView(object view)
        {
            Application.Current.MainWindow.Content = view;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Container.Instance.RegisterType<ILocalConnectionFactory>(typeof(LocalConnectionFactory));

            this.moduleManager = new ModuleManager();
            this.moduleManager.Start();
        }
    }
}
