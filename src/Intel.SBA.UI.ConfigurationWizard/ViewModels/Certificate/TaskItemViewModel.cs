/*
 * Holds one certificate file's details for the certificate list: display fields copied from the
 * loaded X509Certificate2, plus the file path and password that CertificateViewModel passes on as
 * CertificateData. CertificateViewModel treats two items as the same certificate when SerialNumber
 * and CertificateName match, ignoring case and surrounding spaces.
 */
using Intel.SBA.Common.UI;
using System;
using System.Security;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Certificate
{
    /// <summary>
    /// item list item viewmodel
    /// </summary>
    class TaskItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Taken from the certificate's FriendlyName, which is empty when the file sets none; it is
        /// lower-cased and trimmed for the duplicate check.
        /// </summary>
        private string _certificateName;
        private string _issuer;
        /// <summary>
        /// Set from the certificate's NotBefore and NotAfter, which X509Certificate2 reports in
        /// local time.
        /// </summary>
        private DateTime _validFrom;
        private DateTime _validTo;
        private string _serialNumber;
        private string _fileName;
        /// <summary>
        /// Holds the same SecureString instance the password dialog filled, because the browse
        /// command assigns that reference.
        /// </summary>
        private SecureString _password;
        private string _subject;

        /// <summary>
        /// initializer
        /// </summary>
        public TaskItemViewModel()
            : base(false)
        { }

        /// <summary>
        /// gets or sets _certificateName
        /// </summary>
        public string CertificateName
        {
            get { return _certificateName; }
            set
            {
                _certificateName = value;
                NotifyPropertyChanged("CertificateName");
            }
        }

        /// <summary>
        /// gets or sets _issuer
        /// </summary>
        public string Issuer
        {
            get { return _issuer; }
            set
            {
                _issuer = value;
                NotifyPropertyChanged("Issuer");
            }
        }

        /// <summary>
        /// gets or sets _validFrom
        /// </summary>
        public DateTime ValidFrom
        {
            get { return _validFrom; }
            set
            {
                _validFrom = value;
                NotifyPropertyChanged("ValidFrom");
            }
        }

        /// <summary>
        /// gets or sets _validTo
        /// </summary>
        public DateTime ValidTo
        {
            get { return _validTo; }
            set
            {
                _validTo = value;
                NotifyPropertyChanged("ValidTo");
            }
        }

        /// <summary>
        /// gets or sets _serialNumber
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            // SerialNumber, FileName and Password raise no change notification, so bindings see
            // only the values given when the item is built with its object initializer.
            set
            {
                _serialNumber = value;
            }
        }

        /// <summary>
        /// gets or sets _fileName
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
            }
        }


        /// <summary>
        /// gets or sets _password
        /// </summary>
        public SecureString Password
        {
            get { return _password; }
            set
            {
                _password = value;
            }
        }

        /// <summary>
        /// Filled from the certificate's subject distinguished name.
        /// </summary>
        public string Subject
        {
            get { return _subject; }
            set
            {
                _subject = value;
                NotifyPropertyChanged("Subject");
            }
        }
    }
}
