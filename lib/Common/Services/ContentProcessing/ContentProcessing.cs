using System;
using System.IO;
using System.Net.Http;
using Common.Models;
using NLog;

namespace Common.Services.ContentProcessing
{
    public interface IContentRetriever
    {
        string GetContent();
    }

    public interface IContentValidator
    {
        bool IsValid(string content);
    }

    /// <summary>
    /// Content from an address on the web.
    /// </summary>
    public class RemoteContentRetriever : IContentRetriever
    {
        private readonly string _url;

        public RemoteContentRetriever(string url)
        {
            _url = url;
        }

        /// <summary>
        /// Shared by every retriever; tests give it a handler of their own.
        /// </summary>
        public static HttpClient HttpClient { get; set; } = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string GetContent()
        {
            return HttpClient.GetStringAsync(_url).Result;
        }
    }

    /// <summary>
    /// Content embedded in the program under a resource name.
    /// </summary>
    public class LocalContentRetriever : IContentRetriever
    {
        private readonly string _resourceName;

        public LocalContentRetriever(string resourceName)
        {
            _resourceName = resourceName;
        }

        public string GetContent()
        {
            using (var stream = typeof(LocalContentRetriever).Assembly.GetManifestResourceStream(_resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// Takes content that reads as web settings with at least one entry.
    /// </summary>
    public class WebSettingsValidator : IContentValidator
    {
        public bool IsValid(string content)
        {
            try
            {
                return new WebSettings(content).Settings.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The remote content when it can be had and is valid, else the local one.
    /// </summary>
    public class ContentDeterminator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IContentRetriever _remote;
        private readonly IContentRetriever _local;
        private readonly IContentValidator _validator;

        public ContentDeterminator(IContentRetriever remote, IContentRetriever local, IContentValidator validator)
        {
            _remote = remote;
            _local = local;
            _validator = validator;
        }

        public string GetContent()
        {
            try
            {
                var content = _remote.GetContent();
                if (_validator.IsValid(content)) return content;
                Logger.Info("The remote content is not valid; the local one is used");
            }
            catch (Exception ex)
            {
                Logger.Info("No remote content (" + ex.GetBaseException().Message + "); the local one is used");
            }
            return _local.GetContent();
        }
    }
}
