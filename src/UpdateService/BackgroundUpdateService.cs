/*
 * Checks the content server for changed documents and downloads them on worker threads, exchanging
 * MessagingCenter messages with the app. A check starts from the app's request, the hourly timer
 * or RegisterSingleton. It compares local MediaFile rows with the server listing and posts a
 * poll-complete reply. The app's download request then runs the chosen operations in order, with a
 * progress message after each one and a single completion message at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Exceptions;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using Xamarin.Forms;

namespace MarketingMobileApp.UpdateService
{
    /// <summary>
    /// The one service that checks the content server for updates and downloads them, answering
    /// the app's messages off the main thread and replying on it.
    /// </summary>
    public class BackgroundUpdateService
    {
        /// <summary>
        /// A tick only asks for a check; ScheduledCheck does nothing until the polling period has
        /// passed.
        /// </summary>
        private static readonly TimeSpan ScheduleInterval = TimeSpan.FromHours(1);

        /// <summary>
        /// Set once by RegisterSingleton, and also used as the subscriber object for both
        /// subscriptions.
        /// </summary>
        private static BackgroundUpdateService instance;

        /// <summary>
        /// Starts the service the first time; every call schedules a check, which prompts the
        /// user once content is stale.
        /// </summary>
        public static void RegisterSingleton()
        {
            // This guard keeps repeated calls from adding duplicate subscriptions and timers.
            if (instance == null)
            {
                instance = new BackgroundUpdateService();
                // Task.Run moves the server work off the thread that delivered the message.
                MessagingCenter.Subscribe<App, BeginCheckForContentUpdatesMessage>(instance, MessagingCenterConstants.BeginCheckForContentUpdatesMessage,
                    (app, message) => Task.Run(() => instance.CheckForContentUpdatesAsync(message.RequestSkipUserAcceptancePrompt, message.CancelUpdateToken)));
                MessagingCenter.Subscribe<App, BeginContentUpdateDownloadMessage>(instance, MessagingCenterConstants.BeginDownloadContentUpdatesMessage,
                    (app, message) => Task.Run(() => instance.DownloadContentUpdatesAsync(message.PendingUpdateOperations)));
                Device.StartTimer(ScheduleInterval, () =>
                {
                    instance.ScheduledCheck();
                    return true;
                });
            }

            // Posted, so the app has subscribed to the reply before the check starts.
            Device.BeginInvokeOnMainThread(instance.ScheduledCheck);
        }

        /// <summary>
        /// Example: with DaysBetweenUpdatePolling at 7, content last updated 8 days ago is stale
        /// and content from 6 days ago is not.
        /// </summary>
        private static bool IsContentStale => DateTime.UtcNow - Settings.LastContentUpdateUtc >= TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling);

        private void ScheduledCheck()
        {
            if (Settings.UserHasSelectedInitialVocations && IsContentStale)
            {
                Task.Run(() => CheckForContentUpdatesAsync(false, CancellationToken.None));
            }
        }

        private async Task CheckForContentUpdatesAsync(bool skipUserPrompt, CancellationToken cancelToken)
        {
            // Optional stays true while the last update is newer than MaximumDaysBetweenUpdate
            // days; with a maximum of 30, content 31 days old makes the update required.
            var reply = new ContentUpdatePollCompleteMessage
            {
                Status = ContentUpdateStatus.Success,
                PendingUpdateOperations = new List<IContentUpdateOperation>(),
                RequestSkipUserAcceptancePrompt = skipUserPrompt,
                Optional = DateTime.UtcNow - Settings.LastContentUpdateUtc < TimeSpan.FromDays(Settings.MaximumDaysBetweenUpdate)
            };

            // Content that is not stale still gets a Success reply with an empty operation list,
            // even when the app asked for the check.
            if (IsContentStale)
            {
                try
                {
                    using (var localDatabase = new LocalDatabase())
                    {
                        var updateService = new ContentUpdateService
                        {
                            ExistingContent = localDatabase.GetAll<MediaFile>().ToList(),
                            ContentAdapter = new ContentDirectoryAdapter()
                        };
                        // Only tracked vocations, in the order of Vocation.OrderedVocations, and
                        // the current content language are compared.
                        reply.PendingUpdateOperations = await updateService.EvaluateDirectoryDifferencesAsync(
                            TrackedVocations().Select(vocation => vocation.Name).ToList(), Settings.Language, cancelToken);
                    }
                }
                catch (Exception e)
                {
                    // A failure keeps the empty operation list and changes only the status, so the
                    // app still gets a reply.
                    reply.Status = FailureStatus(e, nameof(CheckForContentUpdatesAsync));
                }
            }

            // A newer check has replaced this one.
            if (cancelToken.IsCancellationRequested)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, MessagingCenterConstants.ContentUpdatePollCompleteMessage, reply));
        }

        private async Task DownloadContentUpdatesAsync(List<IContentUpdateOperation> operations)
        {
            // The status stays Success only if every operation and the settings updates finish
            // without throwing.
            var status = ContentUpdateStatus.Success;
            try
            {
                var fileSystemService = new FileSystemService();
                using (var localDatabase = new LocalDatabase())
                {
                    // Operations run one at a time in list order; a throw stops the rest, and the
                    // ones already performed are not undone here.
                    for (var i = 0; i < operations.Count; i++)
                    {
                        await operations[i].PerformOperationAsync(fileSystemService, localDatabase);
                        // A new message object is made for each step, so each posted progress
                        // report keeps its own count, such as 2 of 5.
                        var progress = new ContentUpdateDownloadProgressMessage { CompletedOperations = i + 1, TotalOperations = operations.Count };
                        Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, MessagingCenterConstants.ContentUpdateDownloadProgressMessage, progress));
                    }
                }

                // Reached only when every operation succeeded, so a failed download leaves the
                // content stale and due for another check.
                Settings.LastContentUpdateUtc = DateTime.UtcNow;
                foreach (var vocation in TrackedVocations())
                {
                    Settings.SetHasVocationBeenDownloaded(vocation, true);
                }
            }
            catch (Exception e)
            {
                status = FailureStatus(e, nameof(DownloadContentUpdatesAsync));
            }

            // The completion message is sent on both success and failure, and its status tells
            // them apart.
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, MessagingCenterConstants.ContentUpdateDownloadCompleteMessage,
                new ContentUpdateDownloadCompleteMessage { Status = status }));
        }

        /// <summary>
        /// An unreachable server is a network failure; anything else fails the update.
        /// </summary>
        private static ContentUpdateStatus FailureStatus(Exception e, string method)
        {
            CynonoAnalytics.TrackError(e, false, new Dictionary<string, string> { { "Class", "BackgroundUpdateService" }, { "Method", method } });
            return e is ConnectionFailureException ? ContentUpdateStatus.NetworkFailure : ContentUpdateStatus.ContentUpdateFailed;
        }

        private static IEnumerable<Vocation> TrackedVocations() => Vocation.OrderedVocations.Where(vocation => vocation.IsTracked());
    }
}
