/*
 * Runs the settings popup. On start it sets the sound and music sprites from stored flags, wires
 * the buttons, refreshes the texts, plays Show and requests an interstitial. Both flags live in
 * PlayerPrefs as 1 or 0 and default to on the first time they are read. Support and language push
 * their own states on top; when those return, UnfreezeState refreshes the texts so a language
 * change shows. Closing plays Hide and pops the state half a second later.
 */
using System;
using Common.Managers;
using Common.Managers.Configs;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace States
{
    public class SettingsState : HomeDesignState<SettingsStateConnector>
    {
        [Header("Sounds")]
        public Sprite soundOnSprite;
        public Sprite soundOffSprite;

        private const string keySFXOn = "sfx.on"; 
        /// <summary>
        /// Reading with no stored key writes 1 and reports on, so a first launch starts with sound
        /// effects enabled.
        /// </summary>
        private bool sfxOn
        {
            get
            {
                if (!PlayerPrefs.HasKey(keySFXOn))
                {
                    PlayerPrefs.SetInt(keySFXOn, 1);
                    return true;
                }
                return PlayerPrefs.GetInt(keySFXOn) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(keySFXOn, value ? 1 : 0);
            }
        }
        
        private const string keyMusicOff   = "music.off"; 
        /// <summary>
        /// Same scheme as sfxOn under its own key: 1 means music on, 0 means off, and a missing key
        /// is written as 1.
        /// </summary>
        private bool musicOn
        {
            get
            {
                if (!PlayerPrefs.HasKey(keyMusicOff))
                {
                    PlayerPrefs.SetInt(keyMusicOff, 1);
                    return true;
                }
                return PlayerPrefs.GetInt(keyMusicOff) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(keyMusicOff, value ? 1 : 0);
            }
        }

        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);

            if (sfxOn)
            {
                connector.sound.GetComponent<Image>().sprite = soundOnSprite;
            }
            else
            {
                connector.sound.GetComponent<Image>().sprite = soundOffSprite;
            }
            
            if (musicOn)
            {
                connector.music.GetComponent<Image>().sprite = soundOnSprite;
            }
            else
            {
                connector.music.GetComponent<Image>().sprite = soundOffSprite;
            }
            
            connector.support.AddClickListener(() =>
            {
                Common.Managers.Manager.Get<StateMachineManager>().PushState<FeedbackState>(null);
            });
            
            connector.language.AddClickListener(() =>
            {
                Common.Managers.Manager.Get<StateMachineManager>().PushState<ChangeLanguageState>(null);
            });
            
            connector.cancel.AddClickListener(CloseWithAnimation);
            connector.sound.AddClickListener(() => ChangeSfx());
            connector.music.AddClickListener(() => ChangeMusic());

            connector.RefreshTranslations();
            
            ShowAnimation();

            // Calls a static showInterstitial method on an Android Java class, passing a placement
            // string.
            new AndroidJavaClass("com.crazy.craft.Ads").CallStatic("showInterstitial", "intervalSetting");
        }

        void ShowAnimation()
        {
            connector.GetComponent<Animator>().SetTrigger("Show");
        }
        
        void CloseWithAnimation()
        {
            // Clearing the listeners stops a second tap from scheduling another Hide and pop.
            connector.cancel.RemoveAllListeners();
            connector.GetComponent<Animator>().SetTrigger("Hide");
            // The 0.5-second delay lets Hide play before the state is popped. AddTo drops the
            // timer if this component is destroyed first.
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe((_) =>
            {
                Common.Managers.Manager.Get<StateMachineManager>().PopState();
            }).AddTo(this);
        }

        public override void UnfreezeState()
        {
            base.UnfreezeState();
            connector.RefreshTranslations();
        }
        
        /// <summary>
        /// Flips the stored flag, sets the SFX volume to 0 or 1 and swaps the button sprite to
        /// match.
        /// </summary>
        private void ChangeSfx()
        {
            if (sfxOn)
            {
                sfxOn = false;
                AudioAssistant.main.ChangeSFXVolume(0);
                connector.sound.GetComponent<Image>().sprite = soundOffSprite;
            }
            else
            {
                sfxOn = true;
                // Turning a channel back on also clears AudioAssistant's mute flag, so the
                // restored volume is heard.
                AudioAssistant.main.mute = false;
                AudioAssistant.main.ChangeSFXVolume(1);
                connector.sound.GetComponent<Image>().sprite = soundOnSprite;
            }
        }
        private void ChangeMusic()
        {
            if (musicOn)
            {
                musicOn = false;
                AudioAssistant.main.ChangeMusicVolume(0);
                connector.music.GetComponent<Image>().sprite = soundOffSprite;
            }
            else
            {
                musicOn = true;
                AudioAssistant.main.mute = false;
                AudioAssistant.main.ChangeMusicVolume(1);
                connector.music.GetComponent<Image>().sprite = soundOnSprite;
            }
        }
    }
}
