/*
 * Sends the player's message to the feedback server from a coroutine. Both public methods share
 * Send; only the mail field differs. Send is an iterator, so nothing is sent until the caller runs
 * the returned enumerator, e.g. with StartCoroutine.
 */
using System.Collections;
using Common.Utils;
using UnityEngine;

namespace Common.Connection
{
    /// <summary>
    /// Sends the player's support messages to the feedback server as a form POST to
    /// url/Feedback/Send (fields platform, gamename, playerId, content, and mail when given).
    /// </summary>
    public class Feedback
    {
        private readonly string gameName;
        private readonly string url;

        public Feedback(string gameName, string url)
        {
            this.gameName = gameName;
            this.url = url;
        }

        public IEnumerator SendFeedback(string content)
        {
            return Send(null, content);
        }

        public IEnumerator SendFeedbackWithMail(string mail, string content)
        {
            return Send(mail, content);
        }

        private IEnumerator Send(string mail, string content)
        {
            WWWForm form = FormFactory.CreateBasicWWWForm();
            form.AddField("gamename", gameName);
            form.AddField("playerId", PlayerId.GetId());
            form.AddField("content", content);
            // Only null leaves the mail field out; an empty string is still sent as an empty
            // field.
            if (mail != null)
            {
                form.AddField("mail", mail);
            }

            var www = new WWW(url + "/Feedback/Send", form);
            yield return www;

            // A failure is only logged; the caller is not told whether the message arrived.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Feedback not sent: " + www.error);
            }
        }
    }
}
