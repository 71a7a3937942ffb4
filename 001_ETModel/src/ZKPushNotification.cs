/*
 * Sends Firebase Cloud Messaging notifications to one registration token or to a list of them. The
 * constructor loads a service-account credential and creates the default FirebaseApp, which both
 * Push methods reach through FirebaseMessaging.DefaultInstance, so an instance must exist before
 * any push. The list path drops blank tokens, splits the rest into pages of at most
 * MAXONCEPUSHCOOUT, and sends the pages one after another, logging per-token failures. Both
 * message builders add the same APNs headers and default sound so that iOS shows an alert.
 */
using FirebaseAdmin.Messaging;
using Google.Apis.Auth.OAuth2;
using System.Collections.Generic;
using FirebaseAdmin;
using System;
using System.Text;

namespace ETModel
{
    public class ZKPushNotification:IPushNotification
    {
        const string FBJSONPATH = "../Config/Cluster/example-project-firebase-adminsdk-placeholder.json";
        /// <summary>
        /// Upper bound on the number of tokens in one multicast request.
        /// </summary>
        const int MAXONCEPUSHCOOUT = 500;
        public List<Message> m_Messages = new List<Message>();
        public ZKPushNotification()
        {
            // FirebaseApp.Create throws if a default app already exists, so a second instance of
            // this class fails here.
            var credential = GoogleCredential.FromFile(FBJSONPATH);
            FirebaseApp.Create(new AppOptions()
            {
                Credential = credential,
            });
        }

        private Message GetMessage(string target,string title,string content)
        {
            var message = new Message()
            {
                Notification = new Notification()
                {
                        Title = title,
                        Body = content,
                },
                Token = target,
                Apns = new ApnsConfig()
                {
                    Headers = new Dictionary<string, string>
                    {
                        { "apns-push-type", "alert" },
                        { "apns-priority", "10" },
                    },
                    Aps = new Aps()
                    {
                        Sound = "default",
                    },
                },
            };
            return message;
        }
        
        /// <summary>
        /// description 组装群发的消息
        /// </summary>
        private MulticastMessage GetMulticastMessage(List<string> targets, string title, string content)
        {
            var message = new MulticastMessage()
            {
                Tokens = targets,
                Notification = new Notification()
                {
                    Title = title,
                    Body = content,
                },
                Apns = new ApnsConfig()
                {
                    Headers = new Dictionary<string, string>
                    {
                        { "apns-push-type", "alert" },
                        { "apns-priority", "10" },
                    },
                    Aps = new Aps()
                    {
                        Sound = "default",
                    },
                },
            };
            return message;
        }

        /// <summary>
        /// Returns to the caller at the first await, so outcomes appear only in the log. An
        /// exception on one page is caught, and the next page is still sent.
        /// </summary>
        public async void Push(List<string> targets, string title, string content)
        {
            if (targets == null || targets.Count == 0)
            {
                return;
            }

            // Null and whitespace tokens are removed rather than sent, and the number removed is
            // logged.
            List<string> validTargets = targets.FindAll(target => !string.IsNullOrWhiteSpace(target));
            int ignoredToken = targets.Count - validTargets.Count;
            if (ignoredToken > 0)
            {
                Log.Warning($"Push notification ignored {ignoredToken} empty registration token(s).");
            }

            int count = validTargets.Count;
            if (count == 0)
            {
                return;
            }

            // Ceiling division: 1234 tokens gives 1234 / 500 = 2 pages, plus 1 page for the
            // remainder of 234, so 3 pages.
            int pageCount = count / MAXONCEPUSHCOOUT + (count % MAXONCEPUSHCOOUT > 0 ? 1 : 0);
            for (int i = 0; i < pageCount; i++)
            {
                // The last page takes what is left. At i = 2, 3 * 500 = 1500 ≥ 1234, so
                // currentCount = 1234 - 1000 = 234, and GetRange(1000, 234) takes the tail.
                int currentCount = (i+1) * MAXONCEPUSHCOOUT >= count ? count-i * MAXONCEPUSHCOOUT : MAXONCEPUSHCOOUT;
                List<string> currentTargets = validTargets.GetRange(i*MAXONCEPUSHCOOUT,currentCount);
                MulticastMessage message = GetMulticastMessage(currentTargets,title,content);
                try
                {
                    BatchResponse response = await FirebaseMessaging.DefaultInstance.SendEachForMulticastAsync(message);
                    if (response.FailureCount > 0)
                    {
                        StringBuilder failureDetails = new StringBuilder();
                        failureDetails.Append($"Push notification multicast failed {response.FailureCount}/{currentTargets.Count} token(s):");
                        // Responses follow the order of the page's tokens, so responseIndex also
                        // indexes currentTargets to name the failing token.
                        for (int responseIndex = 0; responseIndex < response.Responses.Count; responseIndex++)
                        {
                            SendResponse sendResponse = response.Responses[responseIndex];
                            if (sendResponse.IsSuccess)
                            {
                                continue;
                            }

                            FirebaseMessagingException exception = sendResponse.Exception;
                            // A failure that carries no exception counts as Unavailable, so it is
                            // logged rather than skipped.
                            MessagingErrorCode errorCode = exception?.MessagingErrorCode ?? MessagingErrorCode.Unavailable;
                            // Unregistered tokens get no detail line, though they are still
                            // included in the FailureCount shown in the header.
                            if (errorCode == MessagingErrorCode.Unregistered)
                            {
                                continue;
                            }

                            // Uses the messaging-specific code first, then the general error code,
                            // then "Unknown".
                            string errorTag = exception?.MessagingErrorCode?.ToString() ?? exception?.ErrorCode.ToString() ?? "Unknown";
                            failureDetails.Append($"\n  token={currentTargets[responseIndex]} code={errorTag} reason={exception?.Message}");
                        }
                        Log.Error(failureDetails.ToString());
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Push notification MulticastMessage failed: " + e.Message);
                }
            }

        }

        /// <summary>
        /// The message id returned on success is discarded, and failures are only logged.
        /// </summary>
        public async void Push(string target, string title, string content)
        {
            if (string.IsNullOrWhiteSpace(target))
            {
                Log.Warning("Push notification ignored an empty registration token.");
                return;
            }

            var message = GetMessage(target, title, content);
            try
            {
                var result = await FirebaseMessaging.DefaultInstance.SendAsync(message);
            }
            catch (Exception e)
            {
                Log.Error("Push notification failed: " + e.Message);
            }
        }
    }
}
