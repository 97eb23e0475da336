/*
 * Runs the support form. The header and send label come from translation keys with English
 * fallbacks. Send forwards the content to FeedbackManager and pops the state, while Cancel only
 * pops.
 */
using Common.Managers;
using Common.Managers.States;

namespace States {

public class FeedbackState : HomeDesignState<FeedbackStateConnector> {
    private string keyHeader = "settings.support.header";
    private string keyMail = "settings.support.text1";
    private string keyContent = "settings.support.text2";
    private string keySend = "settings.support.send.button";

    public override void StartState(StartParameter parameter)
    {
        base.StartState(parameter);

        TranslationsManager translationManager = Manager.Get<TranslationsManager>();
    
        connector.header.text = translationManager.GetText(keyHeader, "SUPPORT");
        connector.send.text = translationManager.GetText(keySend, "SEND");

        connector.buttonSend.AddClickListener(() =>
        {
            // A non-empty mail field sends the feedback with that address; an empty one sends the
            // content alone.
            if (connector.mail.text.IsNOTNullOrEmpty())
            {
                Manager.Get<FeedbackManager>().SendFeedbackWithMail(connector.mail.text, connector.content.text);
            }
            else
            {
                Manager.Get<FeedbackManager>().SendFeedback(connector.content.text);
            }
            Manager.Get<StateMachineManager>().PopState();
        });

        connector.buttonCancel.AddClickListener(Manager.Get<StateMachineManager>().PopState);
    }

}}
