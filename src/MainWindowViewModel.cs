/*
 * Gathers a file, its recipient and mail details, then mails the file and optionally prints it.
 * Setting FilePath raises a change notification, and the OnPropertyChanged override then reads the
 * file's encoded details to fill the recipient, print flag, subject, body and the stripped output
 * path. The Send command copies the chosen file to that stripped path. It mails the copy through
 * SMTP with the stored mailbox settings or through a MAPI popup, then prints it if asked. Mailbox
 * fields and the printer name are loaded from user settings when the instance is created and
 * written back only by the SaveSettings command.
 */
using Microsoft.Win32;
using System;
using System.Security;
using System.Net.Mail;
using System.ComponentModel;
using Fendavex.EmailFile.Properties;
using System.Drawing.Printing;
using System.Diagnostics;
using System.IO;

namespace Fendavex.EmailFile
{
    public class MainWindowViewModel : ObservableObject
    {
        #region Backing Fields ==============================================

        private string _filePath = string.Empty;
        private string _filePathWithoutEncodedDetails = string.Empty;
        /// <summary>
        /// Nullable so it can hold three states; only an exact true leads to printing in SendMail.
        /// </summary>
        private bool? _doPrint = false;

        private string _recipientEmail = string.Empty;
        private string _cC = string.Empty;
        private string _bCC = string.Empty;
        private string _subject = string.Empty;
        private string _body = string.Empty;

        /// <summary>
        /// Stays null until the Printers getter first runs, then holds the cached list for the
        /// object's lifetime.
        /// </summary>
        public BindingList<string> _printers = null;
        /// <summary>
        /// Null means not resolved yet; the SelectedPrinter getter fills it on first read.
        /// </summary>
        private string _selectedPrinter = null;
        private string _defaultPrinter = null;

        /// <summary>
        /// These mailbox fields are read from Settings.Default once, when the view model is
        /// constructed; later edits reach settings only through SaveSettingsAway.
        /// </summary>
        private string _senderEmail = Settings.Default.SenderEmail;

        private bool? _viaSMTP = Settings.Default.ViaSMTP;
        private string _mailboxUsername = Settings.Default.MailboxUsername ?? string.Empty;
        /// <summary>
        /// The stored password is passed through Functions.Unprotect, and a null result becomes an
        /// empty string; SaveSettingsAway applies Functions.Protect before storing it.
        /// </summary>
        private string _mailboxPassword = Functions.Unprotect(Settings.Default.MailboxPassword) ?? string.Empty;
        private string _mailboxSMTPServer = Settings.Default.MailboxSMTP ?? string.Empty;
        private int _mailboxPort = Settings.Default.MailboxPort;
        private bool? _mailboxViaSSL = Settings.Default.MailboxSSL;

        #endregion Backing Fields

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // The base call comes first, so listeners see the FilePath change before the dependent
            // fields below are overwritten.
            if (propertyName == Functions.GetMemberName<MainWindowViewModel, string>(o => o.FilePath))
            {
                FilePathChanged();
            }
        }

        private void FilePathChanged()
        {
            // An empty or missing path leaves every previously filled field unchanged.
            if (!string.IsNullOrEmpty(FilePath) && System.IO.File.Exists(FilePath))
            {
                var encodedDetailsFile = new EncodedDetailsFile(FilePath);

                // Each assignment goes through its property setter, so every field raises its own
                // change notification.
                this.RecipientEmail = encodedDetailsFile.Recipient;
                this.DoPrint = encodedDetailsFile.DoPrint;

                this.Subject = string.Format("File From {0}", encodedDetailsFile.Sender);
                this.Body = "See attached file.";

                // Set last; SendMail copies FilePath to this path and uses the copy for mailing
                // and printing.
                this.FilePathWithoutEncodedDetails = encodedDetailsFile.FilePathWithoutEncodedDetails;
            }
        }

        #region Public Properties ===========================================

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                // No name is passed; SetCallingProperty hands a stack depth to
                // Functions.GetCallingPropertyName, so this call stays directly in the setter. An
                // equal value returns early with no events, so assigning the same path does not
                // reload the details.
                this.SetCallingProperty(ref _filePath, value);
            }
        }

        public string FilePathWithoutEncodedDetails
        {
            get
            {
                return _filePathWithoutEncodedDetails;
            }
            set
            {
                this.SetCallingProperty(ref _filePathWithoutEncodedDetails, value);
            }
        }

        public bool? DoPrint
        {
            get
            {
                return _doPrint;
            }
            set
            {
                this.SetCallingProperty(ref _doPrint, value);
            }
        }

        public string RecipientEmail
        {
            get
            {
                return this._recipientEmail;
            }
            set
            {
                this.SetCallingProperty(ref _recipientEmail, value);
            }
        }

        public string CC
        {
            get
            {
                return this._cC;
            }
            set
            {
                this.SetCallingProperty(ref _cC, value);
            }
        }

        public string BCC
        {
            get
            {
                return this._bCC;
            }
            set
            {
                this.SetCallingProperty(ref _bCC, value);
            }
        }

        public string Subject
        {
            get
            {
                return this._subject;
            }
            set
            {
                this.SetCallingProperty(ref _subject, value);
            }
        }

        public string Body
        {
            get
            {
                return this._body;
            }
            set
            {
                this.SetCallingProperty(ref _body, value);
            }
        }

        public string SenderEmail
        {
            get
            {
                return _senderEmail;
            }
            set
            {
                this.SetCallingProperty(ref _senderEmail, value);
            }
        }

        public bool? ViaSMTP
        {
            get { return _viaSMTP; }
            set
            {
                this.SetCallingProperty(ref _viaSMTP, value);
            }
        }

        public string MailboxUsername
        {
            get
            {
                return _mailboxUsername;
            }
            set
            {
                this.SetCallingProperty(ref _mailboxUsername, value);
            }
        }

        public string MailboxPassword
        {
            get
            {
                return _mailboxPassword;
            }
            set
            {
                this.SetCallingProperty(ref _mailboxPassword, value);
            }
        }

        public string MailboxSMTPServer
        {
            get
            {
                return _mailboxSMTPServer;
            }
            set
            {
                this.SetCallingProperty(ref _mailboxSMTPServer, value);

            }
        }

        public int MailboxPort
        {
            get
            {
                return _mailboxPort;
            }
            set
            {
                this.SetCallingProperty(ref _mailboxPort, value);

            }
        }

        public bool? MailboxViaSSL
        {
            get { return _mailboxViaSSL; }
            set
            {
                this.SetCallingProperty(ref _mailboxViaSSL, value);
            }
        }

        public BindingList<string> Printers
        {
            get
            {
                // Filled once; if enumerating installed printers throws, the list stays empty and
                // is never retried.
                if (_printers == null)
                {
                    _printers = new BindingList<string>();

                    try
                    {
                        foreach (string printer in PrinterSettings.InstalledPrinters)
                        {
                            _printers.Add(printer);
                        }
                    }
                    catch { }
                }

                return _printers;
            }
        }

        public string SelectedPrinter
        {
            get
            {
                // Resolved on first read: a non-empty saved PrinterName wins, otherwise the
                // default printer, otherwise an empty string. For example, a saved name of "" with
                // a default of "PrinterA" gives "PrinterA". This path raises no change
                // notification.
                if (_selectedPrinter == null)
                {
                    var printerName = Settings.Default.PrinterName;
                    _selectedPrinter = string.IsNullOrEmpty(printerName) ? DefaultPrinter ?? string.Empty : printerName;
                }

                return _selectedPrinter;

            }

            set
            {
                this.SetCallingProperty(ref _selectedPrinter, value);
            }
        }

        private bool IsSelectedPrinterDefault
        {
            get
            {
                // An empty selection never counts as default, and the name comparison ignores
                // case.
                return !string.IsNullOrEmpty(SelectedPrinter) &&
                    SelectedPrinter.Equals(DefaultPrinter ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            }
        }

        private string DefaultPrinter
        {
            get
            {
                // If the lookup throws, the field stays null, so the next read tries again.
                if (_defaultPrinter == null)
                {
                    try
                    {
                        _defaultPrinter = new PrinterSettings().PrinterName;
                    }
                    catch { } // for mono app on OSX, printing is not supported
                }

                return _defaultPrinter;
            }
        }

        #endregion Public Properties

        #region Commands ====================================================

        #region Send
        DelegateCommand _send;
        public DelegateCommand Send
        {
            get
            {
                // Created on first access and reused afterwards; the other commands follow the
                // same pattern.
                return _send ?? (_send = new DelegateCommand(SendMail));
            }
        }

        private void SendMail()
        {
            SimpleLog.Log("SendMail - Copying: " + FilePath);

            // The copy happens only when the two paths differ, ignoring case. An existing target
            // is deleted first because File.Copy without overwrite throws when the target exists.
            // If FilePath no longer exists, the target is still deleted and nothing is copied.
            if (!FilePath.Equals(FilePathWithoutEncodedDetails, StringComparison.InvariantCultureIgnoreCase))
            {
                if (System.IO.File.Exists(FilePathWithoutEncodedDetails))
                {
                    System.IO.File.Delete(FilePathWithoutEncodedDetails);
                }

                if (System.IO.File.Exists(FilePath))
                {
                    System.IO.File.Copy(FilePath, FilePathWithoutEncodedDetails);
                }
            }

            // An empty recipient skips mailing entirely, but the print step below still runs.
            if (!string.IsNullOrEmpty(RecipientEmail))
            {
                if (ViaSMTP == true)
                {
                    SimpleLog.Log("SendMail - SMTPEmail");
                    // This path passes no CC or BCC. A null MailboxViaSSL is treated as false.
                    SMTPEmail.SendMail(RecipientEmail, Subject, Body, FilePathWithoutEncodedDetails, SenderEmail,
                                                MailboxUsername, MailboxPassword, MailboxSMTPServer, MailboxPort, MailboxViaSSL == true);
                }
                else
                {
                    SimpleLog.Log("SendMail - MAPI");
                    MAPI mapi = new MAPI();
                    // A whitespace-only recipient passes the check above but is not added here.
                    if (!string.IsNullOrWhiteSpace(RecipientEmail))
                    {
                        mapi.AddRecipientTo(RecipientEmail);
                    }

                    if (!string.IsNullOrWhiteSpace(CC))
                    {
                        mapi.AddRecipientCC(CC);
                    }

                    if (!string.IsNullOrWhiteSpace(BCC))
                    {
                        mapi.AddRecipientBCC(BCC);
                    }

                    // The attachment is added only if the copied file exists, so a failed copy
                    // sends the message without it.
                    if (!string.IsNullOrWhiteSpace(FilePathWithoutEncodedDetails) && File.Exists(FilePathWithoutEncodedDetails))
                    {
                        mapi.AddAttachment(FilePathWithoutEncodedDetails);
                    }

                    mapi.SendMailPopup(Subject, Body);
                }
            }

            // Null and false both skip printing.
            if (DoPrint == true)
            {
                SimpleLog.Log("SendMail - Printing");
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = FilePathWithoutEncodedDetails;
                // The quoted printer name is passed as an argument only when it differs from the
                // default, so the PrintTo verb falls back to its own default otherwise.
                if (!IsSelectedPrinterDefault)
                {
                    info.Arguments = "\"" + SelectedPrinter + "\"";
                }

                info.CreateNoWindow = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.UseShellExecute = true;
                info.WorkingDirectory = Path.GetDirectoryName(FilePathWithoutEncodedDetails);
                info.Verb = "PrintTo";

                // Printing tries three routes in order. First it sends the raw file to the
                // selected printer. If that throws, it starts the shell PrintTo process built
                // above. If that also throws, it sends the raw file with an empty printer name. An
                // exception from the last route is not caught here.
                try
                {
                    SimpleLog.Log("SendMail - SendFileToPrinter - SelectedPrinter");
                    RawPrinterHelper.SendFileToPrinter(FilePathWithoutEncodedDetails, SelectedPrinter);
                }
                catch
                {
                    try
                    {
                        SimpleLog.Log("SendMail - PrintTo Process");
                        Process.Start(info);
                    }
                    catch
                    {
                        SimpleLog.Log("SendMail - SendFileToPrinter - No Printer Selected");
                        RawPrinterHelper.SendFileToPrinter(FilePathWithoutEncodedDetails, "");
                    }
                }
            }
        }
        #endregion Send

        #region SaveSettings
        DelegateCommand _saveSettings;
        public DelegateCommand SaveSettings
        {
            get
            {
                return _saveSettings ?? (_saveSettings = new DelegateCommand(SaveSettingsAway));
            }
        }

        private void SaveSettingsAway()
        {
            // Nullable flags are stored as true only when they are exactly true; null saves as
            // false.
            Settings.Default.MailboxSSL = MailboxViaSSL == true;

            Settings.Default.MailboxPort = MailboxPort;
            Settings.Default.MailboxSMTP = MailboxSMTPServer;
            Settings.Default.MailboxPassword = Functions.Protect(MailboxPassword);
            Settings.Default.MailboxUsername = MailboxUsername;
            Settings.Default.SenderEmail = SenderEmail;

            Settings.Default.ViaSMTP = ViaSMTP == true;

            // Reading SelectedPrinter resolves it first, so an untouched selection saves the
            // default printer's name.
            Settings.Default.PrinterName = SelectedPrinter;

            // Without Save, the assignments above live only in memory for this process.
            Settings.Default.Save();
        }
        #endregion SaveSettings

        #region BrowseFilePath
        DelegateCommand _browseFilePath;
        public DelegateCommand BrowseFilePath
        {
            get
            {
                return _browseFilePath ?? (_browseFilePath = new DelegateCommand(BrowseForFilePath));
            }
        }

        private void BrowseForFilePath()
        {
            Microsoft.Win32.OpenFileDialog ofd = new OpenFileDialog();
            // PDF is the default filter, but the second filter entry allows any file type.
            ofd.DefaultExt = ".pdf";
            ofd.Filter = "PDF Files (*.pdf)|*.pdf|All Files (*.*)|*.*";

            bool? result = ofd.ShowDialog();
            // Cancelling leaves FilePath as it was. Accepting sets it, which triggers the detail
            // reload in FilePathChanged.
            if (result == true)
            {
                FilePath = ofd.FileName;
            }
        }
        #endregion BrowseFilePath

        #endregion Commands
    }
}
