// Stand-in for the FirebaseAdmin SDK's app (no registry serves the SDK): keeps the options the
// default app was created with.
using System;
using Google.Apis.Auth.OAuth2;

namespace FirebaseAdmin
{
    public class AppOptions
    {
        public GoogleCredential Credential { get; set; }
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; private set; }

        public AppOptions Options { get; }

        private FirebaseApp(AppOptions options)
        {
            Options = options;
        }

        /// <summary>
        /// Creates the default app; there is only one.
        /// </summary>
        public static FirebaseApp Create(AppOptions options)
        {
            if (DefaultInstance != null)
            {
                throw new ArgumentException("The default FirebaseApp already exists.");
            }
            DefaultInstance = new FirebaseApp(options);
            return DefaultInstance;
        }
    }
}
