using System.Windows;

namespace EMAILV2
{
    public partial class Logowanie : Window
    {
        public Logowanie()
        {
            InitializeComponent();
        }

        private void Zaloguj_Button_Click(object sender, RoutedEventArgs e)
        {
            MainWindow w = new MainWindow();

            // Init shows the main window only when the login succeeded; otherwise this window
            // stays so that the user can try again.
            w.Init(TextBox_Login.Text, PasswordBox_Haslo.Password);
            if (w.IsVisible) this.Close();
        }
    }
}
