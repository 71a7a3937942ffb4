/*
 * Serves HTTP requests for this process. Awake builds the route table and starts a listener,
 * Accept hands each incoming context to Handle without waiting for it, and Handle finds a route,
 * calls the handler method by reflection and writes its result. Routes come from each non-abstract
 * HttpHandlerAttribute class whose app type this process has. Load rebuilds them without
 * restarting the listener, creating one handler instance per class that all requests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// Lets the component be created with its listen address, which goes on to Awake.
    /// </summary>
    [ObjectSystem]
    public class HttpComponentAwakeSystem : AwakeSystem<HttpComponent, string>
    {
        public override void Awake(HttpComponent self, string address)
        {
            self.Awake(address);
        }
    }

    /// <summary>
    /// Rebuilds the routes whenever the load step runs, keeping the same listener.
    /// </summary>
    [ObjectSystem]
    public class HttpComponentLoadSystem : LoadSystem<HttpComponent>
    {
        public override void Load(HttpComponent self)
        {
            self.Load();
        }
    }

    /// <summary>
    /// The HTTP server at the HttpAddress of this server's settings entry: each request goes to the
    /// [Get]/[Post] method of the [HttpHandler] of this app type whose paths it takes, and the
    /// method's result (DData as JSON, or text) is the reply.
    /// </summary>
    public class HttpComponent : Component
    {
        private HttpListener listener;

        /// <summary>
        /// Full path ("/admin/login") and verb to handler and method; paths ending in '/' take what
        /// follows them too.
        /// </summary>
        private readonly Dictionary<(string, string), (AHttpHandler, MethodInfo)> routes = new Dictionary<(string, string), (AHttpHandler, MethodInfo)>();

        public void Awake(string address)
        {
            // Routes are filled before the listener starts, so no request meets an empty table.
            this.Load();
            this.listener = new HttpListener();
            this.listener.Prefixes.Add(address.TrimEnd('/') + "/");
            this.listener.Start();
            this.Accept().Coroutine();
        }

        public void Load()
        {
            // Clearing drops routes of handler types that no longer exist after a reload.
            this.routes.Clear();
            foreach (Type type in Game.EventSystem.GetTypes(typeof (HttpHandlerAttribute)))
            {
                HttpHandlerAttribute attribute = type.GetCustomAttribute<HttpHandlerAttribute>();
                if (type.IsAbstract || !attribute.AppType.Is(App.AppType))
                {
                    continue;
                }

                AHttpHandler handler = (AHttpHandler) Activator.CreateInstance(type);
                foreach (MethodInfo method in type.GetMethods())
                {
                    foreach (HttpMethodAttribute verb in method.GetCustomAttributes<HttpMethodAttribute>())
                    {
                        // The key joins the class path and the verb's path, e.g. "/admin/" and
                        // "login" give ("POST", "/admin/login"); a later method with the same key
                        // replaces the earlier one. An empty verb path registers the class path
                        // itself, which becomes a prefix route when it ends in '/'.
                        this.routes[(verb.Method, attribute.Path + verb.Path)] = (handler, method);
                        // A method with no path of its own is also served under its name ("/Dist/LoadHistory").
                        if (verb.Path == "") this.routes[(verb.Method, attribute.Path + method.Name)] = (handler, method);
                    }
                }
            }
        }

        private async ETVoid Accept()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // This throws once the listener is closed, which ends the loop.
                    context = await this.listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                // Not awaited, so a slow handler does not hold up the next accept.
                this.Handle(context).Coroutine();
            }
        }

        private async ETVoid Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string method = context.Request.HttpMethod;
            string rest = null;
            // A POST or PUT that gives no body length is answered 411 and closed by the listener itself.
            if ((method == "POST" || method == "PUT") && context.Request.Headers["Content-Length"] == null && !context.Request.HasEntityBody)
            {
                return;
            }

            if (!this.routes.TryGetValue((method, path), out var route))
            {
                // the longest "dir/" route the path starts with
                var key = this.routes.Keys.Where(k => k.Item1 == method && k.Item2.EndsWith("/") && path.StartsWith(k.Item2)).OrderByDescending(k => k.Item2.Length).FirstOrDefault();
                // The default tuple has a null path, meaning no prefix route matched.
                if (key.Item2 == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }

                route = this.routes[key];
                // The part after the prefix, e.g. route "/files/" and path "/files/a/b" give
                // "a/b"; an exact match leaves it null.
                rest = path.Substring(key.Item2.Length);
            }

            try
            {
                // Arguments are chosen by parameter type alone; every string parameter gets the
                // same rest, and any other type gets null.
                object[] args = route.Item2.GetParameters().Select(p =>
                        p.ParameterType == typeof (HttpListenerRequest)? context.Request :
                        p.ParameterType == typeof (HttpListenerResponse)? context.Response :
                        p.ParameterType == typeof (CpuProfiler)? new CpuProfiler() :
                        p.ParameterType == typeof (string)? (object) rest : null).ToArray();
                object result = route.Item2.Invoke(route.Item1, args);
                // Only ETTask results are awaited; GetResult is searched on the runtime type with
                // DeclaredOnly, and when none exists the reply body is empty.
                if (result is ETTask task)
                {
                    await task;
                    MethodInfo getResult = task.GetType().GetMethod(nameof (ETTask.GetResult), BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    result = getResult == null? null : getResult.Invoke(task, null);
                }

                // The body is the result's ToString(); a null result gives an empty body with
                // status 200.
                byte[] bytes = Encoding.UTF8.GetBytes(result?.ToString() ?? "");
                context.Response.ContentType = result is DData? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes);
            }
            catch (Exception e)
            {
                // Invoke wraps a handler's synchronous throw in TargetInvocationException; both
                // that and awaited failures end up here as 500.
                Log.Error(e);
                context.Response.StatusCode = 500;
            }

            // Every request that found a route is closed here, after success or error.
            context.Response.Close();
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose();
            // The null check covers a component disposed before Awake created the listener;
            // closing it ends Accept.
            this.listener?.Close();
        }
    }
}
