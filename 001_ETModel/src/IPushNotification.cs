using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Sends push notifications to devices by their registration tokens.
    /// </summary>
    public interface IPushNotification
    {
        void Push(List<string> targets, string title, string content);

        void Push(string target, string title, string content);
    }
}
