/*
 * Reads the content server's directory over HTTP: the content types of a language and vocation,
 * the assets of one content type, and document bodies, all at addresses relative to
 * Settings.ContentServerAddress. Every request goes through SendAsync. It turns network failures
 * and timeouts into ConnectionFailureException and any non-success status into
 * ContentSourceException, and GetAsync deserializes the JSON listings. Content-type listings are
 * cached per language and vocation as their tasks, so a prefetch started by
 * BeginPrefetchContentForVocations is reused by later calls for the same pair.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using MarketingMobileApp.Exceptions;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using Newtonsoft.Json;

namespace MarketingMobileApp.UpdateService
{
    public interface IContentDirectoryAdapter
    {
        void BeginPrefetchContentForVocations(List<string> vocations, string language);

        Task<IEnumerable<string>> ListContentTypesForVocationAsync(string vocation, string language);

        Task<IEnumerable<MarketingDocument>> ListAssetsForVocationAndContentTypeAsync(string vocation, string language, string contentType);

        Func<Task<Stream>> CreateDocumentStreamLoader(MarketingDocument document);
    }

    /// <summary>
    /// The content server's directory over HTTP, at Settings.ContentServerAddress.
    /// </summary>
    public class ContentDirectoryAdapter : IContentDirectoryAdapter
    {
        /// <summary>
        /// One client is shared by all instances. Each request builds an absolute address, so the
        /// client needs no base address.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Keyed "language/vocation" and holding the task rather than its result, so concurrent
        /// callers share one request. A faulted task stays cached, and later calls for that key get
        /// the same exception. Under a race GetOrAdd may run its factory twice and start two
        /// requests, but only one task is kept.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task<IEnumerable<string>>> contentTypeListings = new ConcurrentDictionary<string, Task<IEnumerable<string>>>();

        /// <summary>
        /// Starts listing the vocations' content types at once; the listings are then answered
        /// from these requests.
        /// </summary>
        public void BeginPrefetchContentForVocations(List<string> vocations, string language)
        {
            foreach (var vocation in vocations)
            {
                // The caller does not wait. Reading Exception in the continuation observes a
                // failed prefetch, so its exception does not surface later as an unobserved task
                // exception.
                ListContentTypesForVocationAsync(vocation, language).ContinueWith(listing => listing.Exception);
            }
        }

        /// <summary>
        /// For example, language "en" and vocation City Bus use the key "en/City Bus" and request
        /// "content-types?language=en&amp;vocation=City%20Bus".
        /// </summary>
        public Task<IEnumerable<string>> ListContentTypesForVocationAsync(string vocation, string language) =>
            contentTypeListings.GetOrAdd(language + "/" + vocation,
                key => GetAsync<IEnumerable<string>>($"content-types?language={Uri.EscapeDataString(language)}&vocation={Uri.EscapeDataString(vocation)}"));

        /// <summary>
        /// Not cached: each call sends a new request.
        /// </summary>
        public Task<IEnumerable<MarketingDocument>> ListAssetsForVocationAndContentTypeAsync(string vocation, string language, string contentType) =>
            GetAsync<IEnumerable<MarketingDocument>>($"assets?language={Uri.EscapeDataString(language)}&vocation={Uri.EscapeDataString(vocation)}&contentType={Uri.EscapeDataString(contentType)}");

        /// <summary>
        /// Nothing is sent until the returned function is invoked, and each invocation sends a
        /// fresh request. EscapeUriString keeps '/', so a FileName holding folders, such as
        /// "en/Refuse/Brochures/a b.pdf", becomes "documents/en/Refuse/Brochures/a%20b.pdf". The
        /// caller owns the stream it gets.
        /// </summary>
        public Func<Task<Stream>> CreateDocumentStreamLoader(MarketingDocument document) =>
            async () => await (await SendAsync("documents/" + Uri.EscapeUriString(document.FileName))).Content.ReadAsStreamAsync();

        /// <summary>
        /// Reads the whole body as a string before deserializing. A JSON null body gives
        /// default(T), which is null for these listings.
        /// </summary>
        private async Task<T> GetAsync<T>(string address) =>
            JsonConvert.DeserializeObject<T>(await (await SendAsync(address)).Content.ReadAsStringAsync());

        private static async Task<HttpResponseMessage> SendAsync(string address)
        {
            HttpResponseMessage response;
            try
            {
                response = await Client.GetAsync(new Uri(new Uri(Settings.ContentServerAddress), address));
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                // HttpClient reports timeouts as TaskCanceledException, so both it and
                // HttpRequestException become a connection failure, with the original kept as the
                // inner exception.
                throw new ConnectionFailureException("The content server could not be reached.", e);
            }

            if (!response.IsSuccessStatusCode)
            {
                // The status number appears in the message, for example "answered 404 for
                // assets?...".
                throw new ContentSourceException($"The content server answered {(int)response.StatusCode} for {address}.");
            }
            return response;
        }
    }
}
