/*
 * Each test gets its own random folder under the temp path, created in the constructor and deleted
 * with its contents in Dispose. The tests build input files there whose names carry the [to=],
 * [from=] and [print] tokens. They drive a MainWindowViewModel through its properties and commands
 * to check several things: the settings round trip, the values read from a file name along with
 * the order of change notifications, and sending by SMTP to a local netDumbster server, through
 * the mail client and to a printer. The mail-client and printer tests read back files whose
 * locations come from the MAPI_STUB_OUT and PRINTER_STUB_DIR environment variables.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using Fendavex.EmailFile.Properties;
using MimeKit;
using netDumbster.smtp;
using Xunit;

namespace Fendavex.EmailFile.Tests
{
    /// <summary>
    /// Each job of the window, run through the view model as the window binds it.
    /// </summary>
    public class MainWindowViewModelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with a fresh, empty
        /// folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public MainWindowViewModelTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string CreateFile(string name, string content)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void SaveSettingsIsWhatTheNextWindowStartsWith()
        {
            // Every setting's current value is kept so the finally block can put them back and
            // save, leaving the stored settings as they were before the test.
            var found = Settings.Default.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => Settings.Default[p.Name]);
            try
            {
                var saved = new MainWindowViewModel
                {
                    SenderEmail = "office@example.com",
                    ViaSMTP = true,
                    MailboxUsername = "office",
                    MailboxPassword = "secret",
                    MailboxSMTPServer = "smtp.example.com",
                    MailboxPort = 2525,
                    MailboxViaSSL = null,
                    SelectedPrinter = "Front Desk",
                };
                saved.SaveSettings.Execute(null);
                // Reload drops in-memory values, so the next view model reads what SaveSettings
                // actually stored.
                Settings.Default.Reload();

                var loaded = new MainWindowViewModel();
                Assert.Equal("office@example.com", loaded.SenderEmail);
                Assert.True(loaded.ViaSMTP);
                Assert.Equal("office", loaded.MailboxUsername);
                Assert.Equal("secret", loaded.MailboxPassword);
                Assert.Equal("smtp.example.com", loaded.MailboxSMTPServer);
                Assert.Equal(2525, loaded.MailboxPort);
                // A null MailboxViaSSL is saved and reads back as false.
                Assert.False(loaded.MailboxViaSSL);
                Assert.Equal("Front Desk", loaded.SelectedPrinter);
                // The password is kept encrypted; one saved in plain text before still reads back.
                Assert.DoesNotContain("secret", Settings.Default.MailboxPassword);
                // A plain value is written without saving, so the next view model reads it through
                // Unprotect's fallback for text that is not valid encrypted Base64.
                Settings.Default.MailboxPassword = "plain";
                Assert.Equal("plain", new MainWindowViewModel().MailboxPassword);

                // A second save with true checks that an explicit value replaces the earlier
                // false.
                loaded.MailboxViaSSL = true;
                loaded.SaveSettings.Execute(null);
                Settings.Default.Reload();
                Assert.True(new MainWindowViewModel().MailboxViaSSL);
            }
            finally
            {
                foreach (var setting in found)
                    Settings.Default[setting.Key] = setting.Value;
                Settings.Default.Save();
            }
        }

        [Fact]
        public void LoadingAFileReadsTheDetailsInItsName()
        {
            // The file exists, so the details are read from its name, with the tokens in any
            // order.
            string path = CreateFile("Quote 1042 [to=jane@example.com] [from=sales] [print].pdf", "quote");
            var changed = new StringBuilder();
            var viewModel = new MainWindowViewModel();
            viewModel.PropertyChanged += (s, e) => changed.Append(e.PropertyName + " ");

            viewModel.FilePath = path;

            Assert.Equal("jane@example.com", viewModel.RecipientEmail);
            Assert.Equal("File From sales", viewModel.Subject);
            Assert.Equal("See attached file.", viewModel.Body);
            Assert.True(viewModel.DoPrint);
            Assert.Equal(Path.Combine(_folder, "Quote 1042.pdf"), viewModel.FilePathWithoutEncodedDetails);
            // One FilePath assignment must raise exactly these notifications, each once and in
            // this order, so reordering the setters breaks this assertion.
            Assert.Equal("FilePath RecipientEmail DoPrint Subject Body FilePathWithoutEncodedDetails ", changed.ToString());
        }

        [Fact]
        public void AFileWithoutTokensOrAMissingFile()
        {
            string path = CreateFile("Plain.pdf", "plain");
            // These values are set beforehand to show that loading a tokenless file clears the
            // recipient and the print flag rather than keeping them.
            var viewModel = new MainWindowViewModel { RecipientEmail = "old@example.com", DoPrint = true };

            viewModel.FilePath = path;
            Assert.Equal("", viewModel.RecipientEmail);
            Assert.False(viewModel.DoPrint);
            Assert.Equal(path, viewModel.FilePathWithoutEncodedDetails);

            viewModel.RecipientEmail = "kept@example.com";
            // For a path that does not exist, the test expects the recipient and the stripped path
            // to keep their earlier values, the subject to lose the sender, and the print flag to
            // be off.
            viewModel.FilePath = Path.Combine(_folder, "Missing [to=x@example.com] [from=y] [print].pdf");
            Assert.Equal("kept@example.com", viewModel.RecipientEmail);
            Assert.Equal("File From ", viewModel.Subject);
            Assert.False(viewModel.DoPrint);
            Assert.Equal(path, viewModel.FilePathWithoutEncodedDetails);
        }

        [Fact]
        public void SendViaSMTPMailsTheStrippedCopy()
        {
            string path = CreateFile("Quote 1042 [to=jane@example.com] [from=sales].pdf", "%PDF quote");
            // netDumbster listens on a free local port, which is passed to the view model. The
            // empty user name means no credentials are sent.
            using (var server = SimpleSmtpServer.Start())
            {
                var viewModel = new MainWindowViewModel
                {
                    FilePath = path,
                    ViaSMTP = true,
                    SenderEmail = "office@example.com",
                    MailboxUsername = "",
                    MailboxSMTPServer = "127.0.0.1",
                    MailboxPort = server.Configuration.Port,
                    MailboxViaSSL = false,
                };
                viewModel.Send.Execute(null);

                Assert.Single(server.ReceivedEmail);
                SmtpMessage mail = server.ReceivedEmail[0];
                Assert.Equal("jane@example.com", mail.ToAddresses.Single().Address);
                Assert.Equal("office@example.com", mail.FromAddress.Address);
                MimeMessage message = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mail.Data)));
                Assert.Equal("File From sales", message.Subject);
                Assert.Equal("See attached file.", message.TextBody.Trim());
                MimePart attachment = (MimePart)message.Attachments.Single();
                // The attachment carries the stripped name, while both the original file and the
                // stripped copy remain on disk afterwards.
                Assert.Equal("Quote 1042.pdf", attachment.FileName);
                var content = new MemoryStream();
                attachment.Content.DecodeTo(content);
                Assert.Equal("%PDF quote", Encoding.ASCII.GetString(content.ToArray()));
                Assert.True(File.Exists(path));
                Assert.True(File.Exists(Path.Combine(_folder, "Quote 1042.pdf")));

                // No recipient and no print flag: nothing is sent.
                viewModel.FilePath = CreateFile("Notes [from=sales].pdf", "notes");
                viewModel.Send.Execute(null);
                Assert.Single(server.ReceivedEmail);
            }
        }

        [Fact]
        public void SendThroughTheMailClientHandsOverRecipientsAndCopy()
        {
            string output = Path.Combine(_folder, "mapi.txt");
            // The test expects the hand-over written as lines to the file this variable names, one
            // line per field, in the order asserted below.
            Environment.SetEnvironmentVariable("MAPI_STUB_OUT", output);
            var viewModel = new MainWindowViewModel
            {
                FilePath = CreateFile("Invoice 7 [to=jane@example.com] [from=billing].pdf", "invoice"),
                CC = "boss@example.com",
                BCC = "archive@example.com",
                ViaSMTP = false,
            };

            viewModel.Send.Execute(null);

            Assert.Equal(new[]
            {
                "To: jane@example.com",
                "CC: boss@example.com",
                "BCC: archive@example.com",
                "Subject: File From billing",
                "Body: See attached file.",
                "Attachment: " + Path.Combine(_folder, "Invoice 7.pdf"),
            }, File.ReadAllLines(output));
        }

        [Fact]
        public void PrintSendsTheCopyRawToTheSelectedPrinter()
        {
            // The test expects the printed bytes in this folder, in a file named after the printer
            // with a .prn extension.
            Environment.SetEnvironmentVariable("PRINTER_STUB_DIR", _folder);
            var viewModel = new MainWindowViewModel
            {
                FilePath = CreateFile("Label 3 [print].txt", "^XA label ^XZ"),
                SelectedPrinter = "Front Desk",
            };

            viewModel.Send.Execute(null);

            Assert.Equal("^XA label ^XZ", File.ReadAllText(Path.Combine(_folder, "Front Desk.prn")));

            // With no printer selected, every attempt fails and Send throws.
            viewModel.SelectedPrinter = "";
            // The native error code of the failed attempt reaches the caller unchanged.
            Assert.Equal(1801, Assert.Throws<Win32Exception>(() => viewModel.Send.Execute(null)).NativeErrorCode);
        }
    }
}
