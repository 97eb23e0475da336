/*
 * Holds the support form's translated labels, the mail and content texts, and the send and cancel
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers.States.UI;

namespace States {

public class FeedbackStateConnector : UIConnector {

    public MultipleText header;
    public MultipleText send;
    public Text mail;
    public Text content;
    public Button buttonSend;
    public Button buttonCancel;

}}
