using System.Reflection;

namespace ETModel
{
    public static class Reflection
    {
        /// <summary>
        /// The methods a handler table is built from: public instance methods, inherited ones too.
        /// </summary>
        public const BindingFlags BindingPublicInvoker = BindingFlags.Public | BindingFlags.Instance;
    }
}
