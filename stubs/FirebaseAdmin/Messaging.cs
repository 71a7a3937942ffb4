// Stand-in for the FirebaseAdmin SDK's Cloud Messaging (no registry serves the SDK, and the push
// service is not reachable from here): the message types as the server builds them, and a sender
// that delivers nothing and says so, failing every token with Unavailable.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FirebaseAdmin.Messaging
{
    public enum MessagingErrorCode
    {
        Unavailable,
        Unregistered,
    }

    public class Notification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class Aps
    {
        public string Sound { get; set; }
    }

    public class ApnsConfig
    {
        public IReadOnlyDictionary<string, string> Headers { get; set; }
        public Aps Aps { get; set; }
    }

    public class Message
    {
        public string Token { get; set; }
        public Notification Notification { get; set; }
        public ApnsConfig Apns { get; set; }
    }

    public class MulticastMessage
    {
        public IReadOnlyList<string> Tokens { get; set; }
        public Notification Notification { get; set; }
        public ApnsConfig Apns { get; set; }
    }

    public class FirebaseMessagingException : Exception
    {
        public MessagingErrorCode? MessagingErrorCode { get; }

        /// <summary>
        /// The general error class, as the SDK gives it beside the messaging code.
        /// </summary>
        public string ErrorCode { get; }

        public FirebaseMessagingException(MessagingErrorCode code, string message) : base(message)
        {
            MessagingErrorCode = code;
            ErrorCode = code.ToString();
        }
    }

    public class SendResponse
    {
        public bool IsSuccess => Exception == null;
        public FirebaseMessagingException Exception { get; }

        public SendResponse(FirebaseMessagingException exception)
        {
            Exception = exception;
        }
    }

    public class BatchResponse
    {
        public IReadOnlyList<SendResponse> Responses { get; }
        public int FailureCount { get; }

        public BatchResponse(IReadOnlyList<SendResponse> responses)
        {
            Responses = responses;
            foreach (SendResponse response in responses)
            {
                if (!response.IsSuccess)
                {
                    FailureCount++;
                }
            }
        }
    }

    public class FirebaseMessaging
    {
        private const string Unreachable = "The push service is not reachable from this server.";

        private static readonly FirebaseMessaging s_Instance = new FirebaseMessaging();

        /// <summary>
        /// The messaging of the default app, which must have been created.
        /// </summary>
        public static FirebaseMessaging DefaultInstance
        {
            get
            {
                if (FirebaseApp.DefaultInstance == null)
                {
                    throw new InvalidOperationException("FirebaseApp.Create has not been called.");
                }
                return s_Instance;
            }
        }

        public Task<string> SendAsync(Message message)
        {
            return Task.FromException<string>(new FirebaseMessagingException(MessagingErrorCode.Unavailable, Unreachable));
        }

        /// <summary>
        /// One response per token, in the tokens' order.
        /// </summary>
        public Task<BatchResponse> SendEachForMulticastAsync(MulticastMessage message)
        {
            List<SendResponse> responses = new List<SendResponse>();
            foreach (string token in message.Tokens)
            {
                responses.Add(new SendResponse(new FirebaseMessagingException(MessagingErrorCode.Unavailable, Unreachable)));
            }
            return Task.FromResult(new BatchResponse(responses));
        }
    }
}
