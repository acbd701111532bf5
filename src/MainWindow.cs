/*
 * Runs the main mail window. Init logs in to an IMAP server, lists the folders and opens the inbox
 * read-only. Each click of the download handler fetches the next ten newest messages on a
 * background task. Each fetched message is stored in an array, and an event sends a call to the UI
 * thread that appends its subject to the message list, so list position and array slot stay equal.
 * Double-clicking a subject opens it in a Wiadomosc window, and another button opens a Wysylanie
 * send window with the same credentials.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using MailKit;
using MailKit.Net.Imap;
using MimeKit;

namespace EMAILV2
{
    public partial class MainWindow : Window 
    {
        /// <summary>
        /// Raised once per fetched message from the background task; DispatcherHandler is attached
        /// to it in Init only after a successful login.
        /// </summary>
        event EventHandler MailEventHandler = null;
        /// <summary>
        /// Messages of the current folder in fetch order, newest first; each index matches the
        /// item's position in Wiadomosci_ListBox.
        /// </summary>
        MimeMessage[] tablicaMailiDlaListBoxa;
        Action download = null;
        ImapClient imapClient;
        IMailFolder currentFolder;
        /// <summary>
        /// One past the index of the next message to fetch; GetNewMail lowers it by ten per batch,
        /// so it can go below zero once the folder is used up.
        /// </summary>
        int messageCount;
        /// <summary>
        /// Array slot of the message stored last, read by RefreshListBox on the UI thread.
        /// </summary>
        int globalIterator;
        string loginW;
        string hasloW;
        
        bool flagaReady = true;
        bool flagaStop = false;
        /// <summary>
        /// Next free slot in the message array; reset whenever a folder is opened.
        /// </summary>
        int j = 0;



        public MainWindow()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The credentials are kept for the send window. If Connect or Authenticate throws, the
        /// client is disposed, an error is shown and the window is never shown.
        /// </summary>
        public void Init(string login, string haslo)
        {
            loginW = login;
            hasloW = haslo;


            imapClient = new ImapClient();
            bool zalogowano;
            try
            {
                imapClient.Connect("imap.wp.pl", 993, true);
                imapClient.Authenticate(login, haslo);
                zalogowano = true;
            }
            catch
            {
                imapClient.Dispose();
                MessageBox.Show("Nastąpił błąd logowania", "Błąd");
                zalogowano = false;
            }
            if (!zalogowano) return;

            UstawFoldery();
            OtworzFolder(imapClient.Inbox);

            MailEventHandler += DispatcherHandler;
            if (zalogowano) Show();
            


        }

        private void UstawFoldery()
        {
            // Only subfolders of the first personal namespace are listed, two levels deep; a
            // nested item's text is its parent name, a slash and its own name, and that text is
            // later passed to GetFolder.
            IMailFolder top = imapClient.GetFolder(imapClient.PersonalNamespaces[0]);

            foreach (var folder in top.GetSubfolders())
            {
                ListBoxItem item = new ListBoxItem() { Content = folder.Name };
                var stylFoldery = this.FindResource("stylFoldery");
                item.Style = (Style)stylFoldery;

                Foldery_ListBox.Items.Add(item);

                item.MouseDoubleClick += Foldery_MouseDoubleClick;

                foreach (var fol in folder.GetSubfolders())
                {
                    ListBoxItem item2 = new ListBoxItem() { Content = folder.Name + "/" + fol.Name };
                    item2.Style = (Style)stylFoldery;
                    item2.MouseDoubleClick += Foldery_MouseDoubleClick;
                    Foldery_ListBox.Items.Add(item2);
                }


            }
        }

        private void OtworzFolder(IMailFolder input)
        {
            if (currentFolder != null) currentFolder.Close();
            Wiadomosci_ListBox.Items.Clear();
            currentFolder = input;
            currentFolder.Open(FolderAccess.ReadOnly);
            messageCount = currentFolder.Count;
            Total_Label.Content = "Liczba wiadomości: " + messageCount;
            // The array is sized to the whole folder, so every batch fits.
            tablicaMailiDlaListBoxa = new MimeMessage[messageCount];
            Current_Label.Content = "Aktualny folder:" + currentFolder.Name;
            // Resetting j together with clearing the list keeps list positions and array slots
            // aligned for the new folder.
            j = 0;
        }

        private void Foldery_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Ignored while a download runs, so the folder and array are not swapped under
            // GetNewMail.
            if (flagaReady)
            {
                ListBoxItem item = (ListBoxItem)sender;
                OtworzFolder(imapClient.GetFolder(item.Content.ToString()));
            }


        }

        /// <summary>
        /// For 25 messages, the first call fetches indexes 24 to 15 and leaves messageCount at 15.
        /// The second fetches 14 to 5, and the third 4 to 0, leaving -5. After that the loop starts
        /// below zero and fetches nothing.
        /// </summary>
        void GetNewMail()
        {
            int numerek;

            if (messageCount - 10 < 0) numerek=0;
            else numerek = messageCount - 10;

            for (int i = messageCount-1; i >= numerek; i--)
            {
                tablicaMailiDlaListBoxa[j] = currentFolder.GetMessage(i);
                globalIterator = j;
                j++;
                if (MailEventHandler != null) MailEventHandler(this, EventArgs.Empty);
            }

            

            messageCount = messageCount - 10;
        }

        private void DispatcherHandler(object sender, EventArgs e)
        {
            // Invoke blocks the background task until RefreshListBox returns, so globalIterator
            // still names the message just stored.
            Application.Current.Dispatcher.Invoke(new Action(RefreshListBox), System.Windows.Threading.DispatcherPriority.Normal);
        }

        public void TaskHandler(object sender, RoutedEventArgs e)
        {
            // flagaReady is false from the click until the whole batch ends, so neither another
            // download nor a folder double-click runs beside it on the one IMAP client.
            if (!flagaReady) return;
            flagaReady = false;
            Action download = () =>
            {
                try
                {
                    GetNewMail();
                }
                finally
                {
                    flagaReady = true;
                }
            };
            Task.Run(download);
        }

        private void RefreshListBox()
        {
            ListBoxItem item = new ListBoxItem() { Content = tablicaMailiDlaListBoxa[globalIterator].Subject };
            Wiadomosci_ListBox.Items.Add(item);
            item.MouseDoubleClick += Wiadomosci_ClickHandler;
        }

        public void Wiadomosci_ClickHandler(object sender, MouseButtonEventArgs e)
        {
            Wiadomosc w = new Wiadomosc();


            ListBoxItem lbi = (ListBoxItem)sender;
            // The item's position equals its array slot because items are added in fetch order.
            int numerek = Wiadomosci_ListBox.Items.IndexOf(lbi);
            MimeMessage message = tablicaMailiDlaListBoxa[numerek];

            w.Init(message);
            w.Show();

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            imapClient.Disconnect(true);
        }

        private void Wyslij_Button_Click(object sender, RoutedEventArgs e)
        {
            Wysylanie w = new Wysylanie();

            try
            {
                // Init of the send window connects and authenticates, so any exception there is
                // reported as a login error and the window is not shown.
                w.Init(loginW, hasloW);
            }
            catch
            {
                MessageBox.Show("Nastąpił błąd logowania", "Błąd");
                return;
            }
            w.Show();
        }
    }
}
