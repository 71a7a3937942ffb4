using System;

namespace ETModel
{
    /// <summary>
    /// Marks an AHttpHandler class: the servers of the app type serve it under the path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HttpHandlerAttribute : Attribute
    {
        public AppType AppType { get; }

        public string Path { get; }

        public HttpHandlerAttribute(AppType appType, string path)
        {
            this.AppType = appType;
            this.Path = path;
        }
    }

    /// <summary>
    /// A method of an AHttpHandler answering the verb at the path below the handler's path; a path
    /// ending in '/' also takes what follows it, handed to the method's string parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public abstract class HttpMethodAttribute : Attribute
    {
        public string Method { get; }

        public string Path { get; }

        protected HttpMethodAttribute(string method, string path)
        {
            this.Method = method;
            this.Path = path;
        }
    }

    public class GetAttribute : HttpMethodAttribute
    {
        public GetAttribute(string path = "") : base("GET", path)
        {
        }
    }

    public class PostAttribute : HttpMethodAttribute
    {
        public PostAttribute(string path = "") : base("POST", path)
        {
        }
    }
}
