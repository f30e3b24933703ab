// Stand-in for UnityEngine.WWW and WWWForm (Unity engine, absent here): a real HTTP request through System.Net.Http, yieldable from a coroutine until it is done; the setting WWW_HOSTS ("host=ip:port,...") maps host names like a hosts file.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public byte[] data
        {
            get
            {
                using (FormUrlEncodedContent content = new FormUrlEncodedContent(_fields))
                {
                    return content.ReadAsByteArrayAsync().Result;
                }
            }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task _task;
        private byte[] _bytes;
        private string _error;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.data, "application/x-www-form-urlencoded")
        {
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, "application/x-www-form-urlencoded")
        {
        }

        private WWW(string url, byte[] postData, string contentType)
        {
            this.url = url;
            _task = Fetch(MapHost(url), postData, contentType);
        }

        /// <summary>
        /// Unity's WWW does no host mapping; here only the first WWW_HOSTS entry whose name matches
        /// the URL's host, ignoring case, applies. Entries without exactly one '=' are skipped, the
        /// port stays unless the value gives one after ':', and a port that is not a number throws
        /// from the constructor.
        /// </summary>
        private static string MapHost(string url)
        {
            string hosts = Environment.GetEnvironmentVariable("WWW_HOSTS");
            Uri uri;
            if (string.IsNullOrEmpty(hosts) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return url;
            }
            foreach (string entry in hosts.Split(','))
            {
                string[] pair = entry.Split('=');
                if (pair.Length == 2 && string.Equals(pair[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    UriBuilder builder = new UriBuilder(uri);
                    string[] address = pair[1].Trim().Split(':');
                    builder.Host = address[0];
                    if (address.Length > 1)
                    {
                        builder.Port = int.Parse(address[1]);
                    }
                    return builder.Uri.AbsoluteUri;
                }
            }
            return url;
        }

        public string url { get; }
        public bool isDone { get { return _task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                _task.Wait();
                return _error;
            }
        }

        public byte[] bytes
        {
            get
            {
                _task.Wait();
                return _bytes ?? new byte[0];
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        private async Task Fetch(string url, byte[] postData, string contentType)
        {
            try
            {
                HttpResponseMessage response;
                if (postData == null)
                {
                    response = await Client.GetAsync(url).ConfigureAwait(false);
                }
                else
                {
                    ByteArrayContent content = new ByteArrayContent(postData);
                    content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    response = await Client.PostAsync(url, content).ConfigureAwait(false);
                }
                using (response)
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.GetBaseException().Message;
            }
        }
    }
}
