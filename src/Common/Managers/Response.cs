namespace Common.Managers
{
    /// <summary>
    /// The IAP server's answer to a receipt claim (JSON).
    /// </summary>
    public class Response
    {
        public bool success;
        public string error_msg;
    }
}
