using System.Windows;

using MimeKit;

namespace EMAILV2
{
    public partial class Wiadomosc : Window
    {
        public Wiadomosc()
        {
            InitializeComponent();
        }

        public void Init(MimeMessage message)
        {
            TextBox_Od.Text = message.From.ToString();
            TextBox_Temat.Text = message.Subject;
            // The plain-text body, or the HTML body where the message has no plain-text part.
            TextBox_Tresc.Text = message.TextBody ?? message.HtmlBody;
        }
    }
}
