using System;

namespace ETHotfix
{
    /// <summary>
    /// The user lacks the privilege a web admin command needs (answered as AdminResult.Privilege).
    /// </summary>
    public class WebAdminGrantException : Exception
    {
    }

    /// <summary>
    /// A web admin command lacks an argument; the message names it.
    /// </summary>
    public class WebAdminMissArgumentException : Exception
    {
        public WebAdminMissArgumentException(string name) : base(name)
        {
        }
    }

    /// <summary>
    /// A web admin command's argument is bad; Code is the admin error code to answer with.
    /// </summary>
    public class WebAdminBadArgumentException : Exception
    {
        public int Code { get; }

        public WebAdminBadArgumentException(int code) : base(code.ToString())
        {
            this.Code = code;
        }
    }
}
