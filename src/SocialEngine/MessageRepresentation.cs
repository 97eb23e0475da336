/*
 * Shows one inbox message whose click claims one unit of energy. If energy is below its maximum,
 * the click plays the open animation, reports the collection, adds and saves energy, removes the
 * message from the inbox by its id and destroys this object after timeToDestroy seconds.
 */
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace SocialEngine
{
    public class MessageRepresentation : MonoBehaviour
    {
        public TextMeshProUGUI nameText;
        public Button button;
        public Animator animator;
        public float timeToDestroy;

        private EnergyManager energy;
        private int id;
        /// <summary>
        /// Set on a successful claim so clicks during the destroy delay do nothing.
        /// </summary>
        private bool isOpened;

        public void Init(int id, string name)
        {
            this.id = id;
            energy = Manager.Get<EnergyManager>();
            nameText.text = name;
            button.AddClickListener(OnOpened);
        }
        private void OnOpened()
        {
            if (!isOpened)
            {
                // When energy is full, an overlay is shown and the method returns before isOpened
                // is set, so the message can still be claimed later.
                if (energy.isEnergyMax())
                {
                    var text = Manager.Get<TranslationsManager>().GetText("social.energy.full", "You already have maximum life");
                    Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
                    return;
                }
                animator.SetTrigger("open");
                var social = Manager.Get<GameSocialManager>();
                Singleton<SocialStatSender>.Get.OnEnergyCollect(social.playerData.community, social.communityData.avatar, 1);
                isOpened = true;
                energy.AddEnergy();
                energy.Save();
                Manager.Get<GameSocialManager>().RemoveFromInbox(id);
                Destroy(gameObject, timeToDestroy);
            }
        }
    }
}
