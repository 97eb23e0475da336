/*
 * Sends player feedback text to the server through a Feedback helper built from the connection
 * manager's game name and its "feedback" URL. Init must run before any send. Each send runs as a
 * coroutine, and empty content is ignored.
 */
using UnityEngine;
using Common.Connection;
using Common.Helpers;

namespace Common.Managers
{
    public class FeedbackManager : Manager
    {
        private Feedback feedback;

        public override void Init()
        {
            var connection = Manager.Get<ConnectionInfoManager>();
            feedback = new Feedback(connection.gameName, connection.GetUrl("feedback"));
        }

        public void SendFeedback(string content)
        {
            if (!string.IsNullOrEmpty(content)) StartCoroutine(feedback.SendFeedback(content));
        }

        public void SendFeedbackWithMail(string mail, string content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                // An empty mail is replaced by a single space, so the request still carries a
                // value.
                if (string.IsNullOrEmpty(mail)) 
                    mail = " ";
                StartCoroutine(feedback.SendFeedbackWithMail(mail, content));
            }
        }
    }
}
