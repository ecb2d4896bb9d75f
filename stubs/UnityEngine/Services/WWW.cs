// Stand-in for Unity's WWW: a real HTTP GET on a background task.
// Setting: WWW_HOST_MAP="host=127.0.0.1:port[,host2=...]" sends that host's URLs there over http; an unmapped host is not contacted and answers an error.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        string body = string.Empty;
        string failure;
        volatile bool done;

        public WWW(string url)
        {
            Task.Run(() => Get(url));
        }

        public string text => body;
        public string error => failure;
        public override bool keepWaiting => !done;

        async Task Get(string url)
        {
            try
            {
                var uri = new Uri(url);
                var target = (Environment.GetEnvironmentVariable("WWW_HOST_MAP") ?? string.Empty)
                    .Split(',').Select(e => e.Split('=')).FirstOrDefault(e => e.Length == 2 && e[0].Trim() == uri.Host);
                if (target == null)
                    throw new InvalidOperationException("host not mapped in WWW_HOST_MAP: " + uri.Host);
                using var response = await client.GetAsync(new Uri("http://" + target[1].Trim() + uri.PathAndQuery));
                body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }

        /// <summary>
        /// Disposing does nothing in this stub, unlike Unity's WWW, whose Dispose aborts a request
        /// still running.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
