// Stand-in for the game engine's API (not the engine): WWW and WWWForm over real HTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>GET, or POST of a form, run in the background; yield it to wait until isDone.</summary>
    public class WWW
    {
        /// <summary>
        /// Requests here fail after 60 seconds; Unity's WWW sets no timeout of its own.
        /// </summary>
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(60) };
        volatile bool done;
        byte[] data = new byte[0];
        string err;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            if (!url.Contains("://")) url = "http://" + url;
            this.url = url;
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null)
                {
                    req.Content = new ByteArrayContent(form.data);
                    req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
            }
            catch (Exception e) { err = e.Message; done = true; return; }
            Task.Run(async () =>
            {
                try
                {
                    using (var resp = await http.SendAsync(req))
                    {
                        data = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception e) { err = string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message; }
                finally { done = true; }
            });
        }

        public string url { get; }
        public bool isDone => done;
        /// <summary>Null on success; the status or the failure otherwise (read once done).</summary>
        public string error => err;
        public byte[] bytes => data;
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        /// <summary>application/x-www-form-urlencoded body.</summary>
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }
}
