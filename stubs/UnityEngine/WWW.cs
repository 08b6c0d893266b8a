// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through System.Net.Http (POST when data is given, else GET);
// the request runs on a background task and its result is taken over on the main thread when isDone is read.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        private readonly StringBuilder m_Data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_Data.Length > 0)
                m_Data.Append('&');
            m_Data.Append(Uri.EscapeDataString(fieldName ?? string.Empty)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(m_Data.ToString()); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private sealed class Result
        {
            public byte[] Bytes;
            public string Error;
        }

        /// <summary>
        /// Every request here gives up after 30 seconds, and the timeout then shows only as the
        /// exception message in error; Unity's WWW sets no time limit of its own.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly string m_Url;
        private readonly Task<Result> m_Task;
        private Result m_Result;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                m_Task = Task.FromResult(new Result { Bytes = new byte[0], Error = e.Message });
                return;
            }
            if (postData != null)
                request.Content = new ByteArrayContent(postData);
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            m_Task = Send(request);
        }

        private static async Task<Result> Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return new Result { Bytes = body, Error = error };
                }
            }
            catch (Exception e)
            {
                return new Result { Bytes = new byte[0], Error = e.Message };
            }
        }

        public bool isDone
        {
            get
            {
                if (m_Result == null && m_Task.IsCompleted)
                    m_Result = m_Task.Result;
                return m_Result != null;
            }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public byte[] bytes
        {
            get { return isDone ? m_Result.Bytes : new byte[0]; }
        }

        public string text
        {
            get { return isDone ? Encoding.UTF8.GetString(m_Result.Bytes) : string.Empty; }
        }

        public string error
        {
            get { return isDone ? m_Result.Error : null; }
        }

        // Nothing native is held: the response was read and disposed when it came.
        public void Dispose()
        {
        }

        // A blank texture with the size read from the PNG header, or 1x1 for anything else.
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                int w = 1, h = 1;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' && b[12] == 'I' && b[13] == 'H' && b[14] == 'D' && b[15] == 'R')
                {
                    w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                }
                return new Texture2D(w, h) { name = m_Url };
            }
        }
    }
}
