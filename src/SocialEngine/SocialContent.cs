/*
 * Base classes for social screen contents. Init stores the social manager, the translations
 * manager and the shared commonMethods, then calls TranslateTexts. SocialContent<T> then casts the
 * parameter to its own type. By default a content reports no pushed popup and closing does
 * nothing.
 */
using UnityEngine;

namespace SocialEngine
{
    public class Content : MonoBehaviour
    {
        protected GameSocialManager social;
        protected Common.Managers.TranslationsManager translationsManager;
        protected CommonMethods commonMethods;

        public virtual void Init(GameSocialManager social, Common.Managers.TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            this.social = social;
            this.translationsManager = translationsManager;
            this.commonMethods = socialParameter.commonMethods;

            // Runs inside the base Init, before SocialContent<T> assigns parameter, so a
            // TranslateTexts override cannot read parameter.
            TranslateTexts(translationsManager);
        }

        public virtual void TranslateTexts(Common.Managers.TranslationsManager translationsManager)
        {

        }

        public virtual bool hasPushedPopup => false;
        public virtual void ClosePopup()
        {

        }
    }
    public class SocialContentParameter
    {
        public CommonMethods commonMethods;
    }
	public class SocialContent<T> : Content where T : SocialContentParameter
	{
        protected T parameter;
        public override void Init(GameSocialManager social, Common.Managers.TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            base.Init(social, translationsManager, socialParameter);
            // The as cast yields null when the object is of another type, so each subclass needs a
            // parameter object of its own T.
            parameter = socialParameter as T;
        }
    }
}
