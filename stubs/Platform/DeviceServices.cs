// Stand-ins for the device services the platform heads register: the app's shipped assets, and
// email, text messages, printing, documents and toasts, which are recorded in Outbox and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MarketingMobileApp.DependencyServiceInterfaces;
using MarketingMobileApp.Models;
using MarketingMobileApp.Sharing;

namespace Platform
{
    public class AssetReaderService : IAssetReaderService
    {
        public Task<Stream> OpenAssetForReadAsync(string assetName) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", assetName)));
    }

    public class DeviceCapabilityService : IDeviceCapabilityService, IToast
    {
        private readonly HeadlessPhone phone;

        public DeviceCapabilityService(HeadlessPhone phone)
        {
            this.phone = phone;
        }

        public List<string> Outbox { get; } = new List<string>();

        public bool EmailEnabled { get; set; } = true;

        public bool TextMessagingEnabled { get; set; } = true;

        public bool PrintingEnabled { get; set; } = true;

        public void Record(string line)
        {
            lock (Outbox)
            {
                Outbox.Add(line);
            }
            phone.Log(line);
        }

        // Sharing and printing registrations only prepare the platform's share and print sheets.
        public Task RegisterForSharingAsync(SharingMessage message) => Task.CompletedTask;

        public void UnregisterForSharing() { }

        public Task RegisterForPrintingAsync(MediaFile mediaFile) => Task.CompletedTask;

        public void UnregisterForPrinting() { }

        public void SendEmailMessage(SharingMessage message, string recipient = null) =>
            Record($"Email to {recipient ?? "(chosen by the user)"}: {message.MessageTitle}\n{message.MessageBody}\n{message.MessageBodyHtml}"
                + (message.Attachment == null ? "" : $"\nAttachment: {message.Attachment.Path}"));

        public void ComposeTextMessage(string message) => Record($"Text message: {message}");

        public void PrintDocument(MediaFile mediaFile) => Record($"Print: {mediaFile.DisplayName}\n{mediaFile.Path ?? mediaFile.DisplaySubtitle}");

        public void OpenDocument(MediaFile mediaFile) => Record($"Open: {mediaFile.Path}");

        public Task<bool> DoesDocumentExistAsync(MediaFile mediaFile) => Task.FromResult(File.Exists(mediaFile.Path));

        public void ShortToast(string message) => Record($"Toast: {message}");
    }
}
