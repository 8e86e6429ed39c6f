// Stands for the maker's page parser (FmHtmlParser), which is not available here: a small working
// replacement with no rules for any one site. It reads what a page itself shows: its title,
// thumbnail, duration and description from the page's meta data, each media link (<video>,
// <source>, <audio>, og:video, links to media files) as a quality, its size the Content-Length that
// the media's server gives to a HEAD request (0, not known, when it gives none or doesn't answer),
// and a page with no media of its own that links to video pages of its site as the list of them. A page that answers 401 or 403 is a
// private video of its site, which asks for a login. It has no site logins: each login ends as if
// the site's login server were not found.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;

namespace FmHtmlParser
{
    public class HtmlParser
    {
        private const int MaxLinkedPages = 100;
        private static readonly string[] VideoExtensions = { ".mp4", ".webm", ".flv", ".3gp", ".mkv", ".avi", ".mov", ".m4v" };
        private static readonly string[] AudioExtensions = { ".m4a", ".mp3", ".aac", ".ogg", ".opus" };
        private static readonly Regex Tag = new Regex(@"<(\w+)((?:[^>""']|""[^""]*""|'[^']*')*)>", RegexOptions.Compiled);
        private static readonly Regex AttributePattern = new Regex(@"([\w:-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.Compiled);
        private static readonly Regex TitleTag = new Regex(@"<title[^>]*>(.*?)</title>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex Height = new Regex(@"(\d{3,4})p\b", RegexOptions.Compiled);

        public LoginResult LogIn(Account account) => LoginResult.ServerNotFoundError;

        /// <summary>
        /// Whether Parse failed on a private video: the page answered 401 or 403.
        /// </summary>
        public static bool IsPrivateVideo(WebException error)
        {
            var status = (error.Response as HttpWebResponse)?.StatusCode;
            return status == HttpStatusCode.Unauthorized || status == HttpStatusCode.Forbidden;
        }

        /// <summary>
        /// A page with media of its own is a SingleVideoInfo; one without that links to pages with
        /// media is a ListVideoInfo of them; else a SingleVideoInfo with no links. A page that can't
        /// be read throws WebException.
        /// </summary>
        public AbstractInfo Parse(string url)
        {
            var isYoutube = UrlTools.GetSiteByUrl(url, false).SiteID == SiteID.Youtube;
            if (isYoutube) HtmlParserHelper.RaiseParseStarted(nameof(HtmlParser));
            try
            {
                var page = new Page(url, Download(url));
                var video = page.ToVideo();
                if (video.VideoLink.Count == 0)
                {
                    var list = ToList(page);
                    if (list.m_videoInfo.Count > 0) return Succeeded(list, isYoutube);
                    if (isYoutube) HtmlParserHelper.RaiseIssue("No media links on " + url);
                }
                return Succeeded(video, isYoutube);
            }
            catch (WebException ex)
            {
                if (isYoutube) HtmlParserHelper.RaiseFailed(url, ex, nameof(HtmlParser));
                throw;
            }
        }

        private static AbstractInfo Succeeded(AbstractInfo info, bool isYoutube)
        {
            if (isYoutube) HtmlParserHelper.RaiseSucceeded(info is SingleVideoInfo);
            return info;
        }

        private static string Download(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }

        private static ListVideoInfo ToList(Page page)
        {
            var list = new ListVideoInfo
            {
                m_url = page.Url,
                m_title = page.Title,
                m_thumbnail = page.Meta("og:image"),
                m_siteID = page.Site,
                m_videoID = page.Url
            };
            foreach (var link in page.PageLinks().Take(MaxLinkedPages))
            {
                try
                {
                    var video = new Page(link, Download(link)).ToVideo();
                    if (video.VideoLink.Count > 0) list.m_videoInfo.Add(video);
                }
                catch (WebException)
                {
                }
            }
            return list;
        }

        private static bool HasExtension(string url, string[] extensions)
        {
            return extensions.Contains(Path.GetExtension(new Uri(url).AbsolutePath).ToLowerInvariant());
        }

        private class Page
        {
            private readonly Uri _uri;
            private readonly string _html;
            private readonly List<KeyValuePair<string, Dictionary<string, string>>> _tags;

            public Page(string url, string html)
            {
                _uri = new Uri(url);
                _html = html;
                _tags = Tag.Matches(html).Cast<Match>()
                    .Select(tag => new KeyValuePair<string, Dictionary<string, string>>(tag.Groups[1].Value.ToLowerInvariant(), Attributes(tag.Groups[2].Value)))
                    .ToList();
            }

            public string Url => _uri.AbsoluteUri;
            public SiteID Site => UrlTools.GetSiteByUrl(Url, false).SiteID;

            public string Title
            {
                get
                {
                    var title = TitleTag.Match(_html);
                    return Meta("og:title") ?? (title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value).Trim() : Url);
                }
            }

            /// <summary>
            /// The content of a meta tag by property, name or itemprop.
            /// </summary>
            public string Meta(string name)
            {
                return _tags.Where(tag => tag.Key == "meta")
                    .Select(tag => tag.Value)
                    .Where(attributes => new[] { "property", "name", "itemprop" }.Any(key => attributes.TryGetValue(key, out var value) && value == name))
                    .Select(attributes => attributes.TryGetValue("content", out var content) ? content : null)
                    .FirstOrDefault(content => !string.IsNullOrEmpty(content));
            }

            public SingleVideoInfo ToVideo()
            {
                var video = new SingleVideoInfo
                {
                    m_url = Url,
                    m_title = Title,
                    m_thumbnail = Resolve(Meta("og:image") ?? Attribute("video", "poster")),
                    m_siteID = Site,
                    m_videoID = Url,
                    m_description = Meta("og:description") ?? Meta("description"),
                    m_duration = Duration(),
                    m_date = DateTime.TryParse(Meta("uploadDate") ?? Meta("video:release_date"), out var date) ? date : DateTime.MinValue,
                    m_views = int.TryParse(Meta("interactionCount") ?? Meta("userInteractionCount"), out var views) ? views : 0
                };
                var frameHeight = int.TryParse(Attribute("video", "height") ?? Meta("og:video:height"), out var height) ? height : 0;
                var frameWidth = int.TryParse(Attribute("video", "width") ?? Meta("og:video:width"), out var width) ? width : 0;
                foreach (var media in MediaLinks())
                {
                    if (HasExtension(media.Key, AudioExtensions) || media.Value == "audio")
                    {
                        video.AudioLink = video.AudioLink ?? Quality(media.Key, 0, 0, 0);
                        continue;
                    }
                    var label = Height.Match(media.Key);
                    var linkHeight = label.Success ? int.Parse(label.Groups[1].Value) : frameHeight;
                    video.VideoLink.Add(Quality(media.Key, linkHeight > 0 ? linkHeight : video.VideoLink.Count + 1,
                        label.Success ? 0 : frameWidth, linkHeight));
                }
                return video;
            }

            /// <summary>
            /// The links of the page to other pages of its site, in page order.
            /// </summary>
            public IEnumerable<string> PageLinks()
            {
                return _tags.Where(tag => tag.Key == "a" && tag.Value.ContainsKey("href"))
                    .Select(tag => Resolve(tag.Value["href"]))
                    .Where(link => link != null)
                    .Select(link => new Uri(link))
                    .Where(link => link.Host == _uri.Host && link.AbsolutePath != _uri.AbsolutePath && !HasExtension(link.AbsoluteUri, VideoExtensions.Concat(AudioExtensions).ToArray()))
                    .Select(link => link.GetLeftPart(UriPartial.Query))
                    .Distinct();
            }

            /// <summary>
            /// Each media address once, with the tag it came from.
            /// </summary>
            private IEnumerable<KeyValuePair<string, string>> MediaLinks()
            {
                var found = new List<KeyValuePair<string, string>>();
                foreach (var tag in _tags)
                {
                    string link = null;
                    if ((tag.Key == "video" || tag.Key == "audio" || tag.Key == "source") && tag.Value.ContainsKey("src"))
                    {
                        link = tag.Value["src"];
                    }
                    else if (tag.Key == "a" && tag.Value.ContainsKey("href"))
                    {
                        var href = Resolve(tag.Value["href"]);
                        if (href != null && HasExtension(href, VideoExtensions.Concat(AudioExtensions).ToArray())) link = href;
                    }
                    link = Resolve(link);
                    if (link != null && found.All(item => item.Key != link))
                    {
                        found.Add(new KeyValuePair<string, string>(link, tag.Key));
                    }
                }
                var ogVideo = Resolve(Meta("og:video:secure_url") ?? Meta("og:video:url") ?? Meta("og:video"));
                if (ogVideo != null && found.All(item => item.Key != ogVideo) && HasExtension(ogVideo, VideoExtensions))
                {
                    found.Add(new KeyValuePair<string, string>(ogVideo, "meta"));
                }
                return found;
            }

            /// <summary>
            /// Seconds, from a duration in seconds or in ISO 8601 (PT1M30S); 0 when not told.
            /// </summary>
            private double Duration()
            {
                var duration = Meta("og:video:duration") ?? Meta("video:duration") ?? Meta("duration");
                if (duration == null) return 0;
                if (double.TryParse(duration, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds)) return seconds;
                try
                {
                    return XmlConvert.ToTimeSpan(duration).TotalSeconds;
                }
                catch (FormatException)
                {
                    return 0;
                }
            }

            private string Attribute(string tagName, string attribute)
            {
                return _tags.Where(tag => tag.Key == tagName && tag.Value.ContainsKey(attribute))
                    .Select(tag => tag.Value[attribute])
                    .FirstOrDefault();
            }

            private string Resolve(string link)
            {
                if (string.IsNullOrEmpty(link)) return null;
                return Uri.TryCreate(_uri, link, out var absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                    ? absolute.AbsoluteUri
                    : null;
            }

            private static QualityInfo Quality(string url, int qualityId, int width, int height)
            {
                var extension = Path.GetExtension(new Uri(url).AbsolutePath).ToLowerInvariant();
                return new QualityInfo
                {
                    m_url = url,
                    m_qualityID = qualityId,
                    m_codecID = extension == ".mp3" ? CodecID.MPEGAUDIO : extension == ".m4a" || extension == ".aac" ? CodecID.AAC : CodecID.Unknown,
                    m_size = Length(url),
                    m_video = new VideoFrame { Width = width, Height = height }
                };
            }

            /// <summary>
            /// The media's length as its server gives it before a download; 0 when not known.
            /// </summary>
            private static long Length(string url)
            {
                try
                {
                    var request = WebRequest.Create(url);
                    request.Method = "HEAD";
                    using (var response = request.GetResponse())
                    {
                        return Math.Max(response.ContentLength, 0);
                    }
                }
                catch (WebException)
                {
                    return 0;
                }
            }

            private static Dictionary<string, string> Attributes(string text)
            {
                var attributes = new Dictionary<string, string>();
                foreach (Match attribute in AttributePattern.Matches(text))
                {
                    var name = attribute.Groups[1].Value.ToLowerInvariant();
                    if (!attributes.ContainsKey(name))
                    {
                        attributes[name] = WebUtility.HtmlDecode(attribute.Groups[2].Success ? attribute.Groups[2].Value
                            : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value);
                    }
                }
                return attributes;
            }
        }
    }
}
