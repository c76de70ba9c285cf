// Stands in for the game server: answers the client's HTTP messages from users kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Assets.Scripts.Client.Common;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>
    /// Listens on a 127.0.0.1 URL (ending in '/'); a POST to that URL plus a message name is
    /// answered by the handler of that message. A refusal the message cannot carry in its
    /// response is answered with status 400 and the reason as text.
    /// </summary>
    public partial class Server : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Func<string, object>> _handlers = new Dictionary<string, Func<string, object>>();
        readonly object _lock = new object();

        public string Url { get; private set; }

        public Server(string url)
        {
            Url = url;
            _listener.Prefixes.Add(url);
            RegisterHandlers();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        void On<TRequest, TResponse>(string messageName, Func<TRequest, TResponse> handler)
        {
            _handlers[messageName] = body => handler(JsonConvert.DeserializeObject<TRequest>(body, HttpMessageManager.JsonSettings));
        }

        async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            var name = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            string text;
            Func<string, object> handler;
            if (!_handlers.TryGetValue(name, out handler))
            {
                context.Response.StatusCode = 404;
                text = "Unknown message " + name;
            }
            else
            {
                try
                {
                    lock (_lock)
                        text = JsonConvert.SerializeObject(handler(body), HttpMessageManager.JsonSettings);
                }
                catch (RefusedException e)
                {
                    context.Response.StatusCode = 400;
                    text = e.Message;
                }
            }
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        class RefusedException : Exception
        {
            public RefusedException(string message) : base(message)
            {
            }
        }
    }
}
