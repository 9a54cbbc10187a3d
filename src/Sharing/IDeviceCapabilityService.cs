using System.Threading.Tasks;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.Sharing
{
    /// <summary>
    /// Email, text messages, printing and documents on the device; each platform registers its
    /// own.
    /// </summary>
    public interface IDeviceCapabilityService
    {
        bool EmailEnabled { get; }

        bool TextMessagingEnabled { get; }

        bool PrintingEnabled { get; }

        Task RegisterForSharingAsync(SharingMessage message);

        void UnregisterForSharing();

        Task RegisterForPrintingAsync(MediaFile mediaFile);

        void UnregisterForPrinting();

        void SendEmailMessage(SharingMessage message, string recipient = null);

        void ComposeTextMessage(string message);

        void PrintDocument(MediaFile mediaFile);

        void OpenDocument(MediaFile mediaFile);

        Task<bool> DoesDocumentExistAsync(MediaFile mediaFile);
    }

    public class SharingMessage
    {
        public string MessageTitle { get; set; }
        public string MessageBody { get; set; }
        public string MessageBodyHtml { get; set; }

        /// <summary>
        /// The document sent with the message, if any.
        /// </summary>
        public MediaFile Attachment { get; set; }
    }
}
