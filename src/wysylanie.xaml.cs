/*
 * Sends one plain-text email over SMTP. Init connects with SSL to port 465 and authenticates,
 * letting any failure reach the caller; a press of the send button then builds and sends the
 * message. After a successful send the client disconnects and the window closes, and closing the
 * window disposes the client.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MimeKit;
using MailKit.Net.Smtp;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace EMAILV2
{
    /// <summary>
    /// Logika interakcji dla klasy wysylanie.xaml
    /// </summary>
    public partial class Wysylanie : Window
    {
        string login;
        string haslo;
        /// <summary>
        /// Init replaces this client with a new one before connecting.
        /// </summary>
        SmtpClient smtpClient = new SmtpClient();

        public Wysylanie()
        {
            InitializeComponent();
        }

        public void Init(string _login, string _haslo)
        {
            login = _login;
            haslo = _haslo;
            smtpClient = new SmtpClient();
            
            smtpClient.Connect("smtp.wp.pl", 465, true);
            smtpClient.Authenticate(_login, _haslo);
        }



        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var message = new MimeMessage();
                // The login serves as both display name and address of the sender, and the
                // recipient box text likewise for the recipient.
                message.From.Add(new MailboxAddress(login, login));
                message.To.Add(new MailboxAddress(TextBox_Do.Text, TextBox_Do.Text));
                message.Subject = TextBox_Temat.Text;
                message.Body = new TextPart("plain")
                {
                    Text = TextBox_Tresc.Text
                };

                smtpClient.Send(message);
            }
            catch
            {
                // The window stays open with what was typed, so that nothing is lost.
                MessageBox.Show("Nastąpił błąd wysyłania", "Błąd");
                return;
            }
            // Reached only after Send succeeds.
            smtpClient.Disconnect(true);
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            smtpClient.Dispose();
        }
    }
}
