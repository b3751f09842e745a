/*
 * Moves screen content requests from any thread onto a single background worker thread and handles
 * them one at a time. Callers queue a ScreenContentRequestData through Instance. The worker takes
 * requests in the order they were added and runs each request's callback to get its screen infos.
 * It then passes each screen info to the IShowContent method chosen by the request type. Failures
 * are logged as warnings and never stop the worker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// The kind of a screen content request.
    /// </summary>
    public enum ScreenContentRequestType
    {
        ShowContent,
        HideContent,
        ShowScreen,
        UpdateScreen,
        CloseScreen
    }

    /// <summary>
    /// A queued screen content request: the callback that turns its parameter into the screen
    /// requests to process.
    /// </summary>
    public class ScreenContentRequestData
    {
        public ScreenContentRequestType RequestType { get; set; }

        public object CallbackParameter { get; set; }

        public Func<object, CancellationToken, IEnumerable<ScreenInfo>> GetScreenInfoListToProcess { get; set; }
    }

    /// <summary>
    /// Processes screen content requests one at a time, in the order they are queued, on a thread
    /// of its own; each request's screen infos go to the show-content service.
    /// </summary>
    public sealed class ShowContentSynchronizer
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so racing first reads of Instance still build a
        /// single instance, and so start a single worker thread.
        /// </summary>
        private static readonly Lazy<ShowContentSynchronizer> instance = new Lazy<ShowContentSynchronizer>(() => new ShowContentSynchronizer());
        /// <summary>
        /// The default backing store of a BlockingCollection is a ConcurrentQueue, so requests come
        /// out first in, first out.
        /// </summary>
        private readonly BlockingCollection<ScreenContentRequestData> requests = new BlockingCollection<ScreenContentRequestData>();

        private ShowContentSynchronizer()
        {
            // As a background thread, the worker does not keep the process alive at shutdown.
            var worker = new Thread(this.ProcessRequests) { IsBackground = true, Name = "ShowContentSynchronizer" };
            worker.Start();
        }

        /// <summary>
        /// Gets the queue of the process.
        /// </summary>
        public static ShowContentSynchronizer Instance => instance.Value;

        /// <summary>
        /// Queues a request; it is processed after those queued before it.
        /// </summary>
        public void AddScreenContentRequestToQueue(ScreenContentRequestData request)
        {
            ElleLix.Visualization.Client.Common.ThrowHelper.ThrowIfArgumentNull(request, "request");
            this.requests.Add(request);
        }

        private void ProcessRequests()
        {
            // GetConsumingEnumerable blocks while the queue is empty and removes each request as
            // it yields it, so a request is handled only after every earlier one has finished.
            foreach (var request in this.requests.GetConsumingEnumerable())
            {
                try
                {
                    Logger.LogCustom(CustomFlags.ShowContentSynchronizationCurrentActivity, () => $"Processing {request.RequestType} request");
                    // The callback runs here on the worker thread, so it sees the state left by
                    // earlier requests. A request with no callback, or one that returns null, is
                    // skipped without any log entry.
                    var screenInfos = request.GetScreenInfoListToProcess?.Invoke(request.CallbackParameter, CancellationToken.None);
                    if (screenInfos == null)
                    {
                        continue;
                    }

                    // The service is looked up again for every request, so requests made before
                    // the application or service exists are dropped rather than kept for later.
                    var service = View.App.Application?.GetService(typeof(IShowContent)) as IShowContent;
                    if (service == null)
                    {
                        Logger.LogWarning(() => $"The {request.RequestType} request is dropped: the show-content service is not available.");
                        continue;
                    }

                    // The infos may be produced lazily. An exception thrown while enumerating them
                    // reaches the outer catch and drops the rest of the request, but it does not
                    // stop the screen infos already processed.
                    foreach (var screenInfo in screenInfos)
                    {
                        this.Process(service, request.RequestType, screenInfo);
                    }
                }
                catch (Exception ex)
                {
                    // Catching here keeps the consuming loop alive, so later requests still run
                    // after one fails.
                    Logger.LogWarning(() => $"The {request.RequestType} request failed. {ex}");
                }
            }
        }

        private void Process(IShowContent service, ScreenContentRequestType requestType, ScreenInfo screenInfo)
        {
            try
            {
                // A request type outside these cases does nothing.
                switch (requestType)
                {
                    case ScreenContentRequestType.ShowContent:
                        Logger.LogCustom(CustomFlags.ShowContent, () => $"Showing content on screen '{screenInfo.ScreenName}'");
                        // A ShowContent request must produce ShowContentOnScreenInfo items, and
                        // HideContent must produce HideContentOnScreenInfo. A different type makes
                        // the cast throw, which the catch below logs before moving to the next
                        // screen info.
                        service.ShowInPane(View.App.GetShowInPaneParameters(((ShowContentOnScreenInfo)screenInfo).ContentInfo), screenInfo.ScreenName);
                        break;
                    case ScreenContentRequestType.HideContent:
                        Logger.LogCustom(CustomFlags.HideContent, () => $"Hiding content on screen '{screenInfo.ScreenName}'");
                        service.HideInPanes(View.App.GetShowInPaneParameters(((HideContentOnScreenInfo)screenInfo).ContentInfo), screenInfo.ScreenName);
                        break;
                    case ScreenContentRequestType.ShowScreen:
                        Logger.LogCustom(CustomFlags.ShowScreenInfo, () => $"Showing screen '{screenInfo.ScreenName}'");
                        service.ShowScreen(screenInfo);
                        break;
                    case ScreenContentRequestType.UpdateScreen:
                        Logger.LogCustom(CustomFlags.UpdateScreenInfo, () => $"Updating screen '{screenInfo.ScreenName}'");
                        service.UpdateScreen(screenInfo);
                        break;
                    case ScreenContentRequestType.CloseScreen:
                        Logger.LogCustom(CustomFlags.CloseScreenInfo, () => $"Closing screen '{screenInfo.ScreenName}'");
                        service.CloseScreen(screenInfo);
                        break;
                }
            }
            catch (Exception ex)
            {
                // One failed screen info does not stop the others of the request.
                Logger.LogWarning(() => $"The {requestType} request for screen '{screenInfo?.ScreenName}' failed. {ex}");
            }
        }
    }
}
