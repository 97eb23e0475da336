namespace Common.Managers.States
{
    /// <summary>
    /// One page of the policy popup: its message (translation key and fallback text), the full
    /// policy's address, and whether the player must tick the checkbox to go on.
    /// </summary>
    public class PolicyPopupData
    {
        public int popupId;
        public bool showCheckbox;
        public string url;
        public string messageKey;
        public string defaultText;
        public string context;
    }
}
