using UnityEngine;

namespace Common.Utils
{
    public static class FormFactory
    {
        /// <summary>
        /// A form holding the fields every POST to the game's servers carries: the platform.
        /// </summary>
        public static WWWForm CreateBasicWWWForm()
        {
            var form = new WWWForm();
            form.AddField("platform", GetPlatform());
            return form;
        }

        /// <summary>
        /// "ios" on Apple devices, else "android" (the editor and desktops count as android).
        /// </summary>
        public static string GetPlatform()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
        }
    }
}
