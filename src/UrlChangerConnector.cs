/*
 * UI for viewing and changing the server URLs held by ConnectionInfoManager. The production and
 * dev buttons only fill the input field. Nothing is stored until a set button saves the field
 * under "main" or under the entered part name. Labels refresh only when the update button is
 * pressed. Each Init call adds another set of listeners.
 */
using Common.Managers;
using Common.Managers.States.UI;
using Common.Utils;
using TMPro;
using UnityEngine.UI;

public class UrlChangerConnector : UIConnector
{
    public Button closeBtn, setProdBtn, setDevBtn, setMainUrlBtn, setPartUrlBtn, clearMainBtn, updateBtn;
    public TextMeshProUGUI mainUrl, partUrl;
    public TMP_InputField inputUrl, inputDevSuffix, inputPart;

    public void Init() {

        var connectionInfo = Manager.Get<ConnectionInfoManager>();

        mainUrl.SetText(connectionInfo.homeURL);

        closeBtn.AddClickListener(() => Manager.Get<StateMachineManager>().PopState());

        setProdBtn.AddClickListener(() => inputUrl.text = ServerURL.GetProductionServerURL());

        // The dev URL is built from the suffix typed into its own field.
        setDevBtn.AddClickListener(() => inputUrl.text = ServerURL.GetDevServerURL(inputDevSuffix.text));

        setMainUrlBtn.AddClickListener(() => connectionInfo.SaveKey(inputUrl.text, "main"));
        setPartUrlBtn.AddClickListener(() => connectionInfo.SaveKey(inputUrl.text, inputPart.text));
        setPartUrlBtn.AddClickListener(() => connectionInfo.SaveKey(inputUrl.text, inputPart.text));

        updateBtn.AddClickListener(() => {
            mainUrl.SetText(connectionInfo.homeURL);
            // Shows the stored URL for whichever part name is currently typed.
            partUrl.SetText(connectionInfo.GetUrl(inputPart.text));
        });

        clearMainBtn.AddClickListener(() => {
            // The labels are not refreshed here, so the update button is needed to see the result.
            connectionInfo.ClearMainSave();
        });
    }
}
