/*
 * Shows a language picker. StartState wires the cancel button to pop the state, sets the
 * translated header, and creates one entry per enabled language under the grid, paired with the
 * flag at the same index. Selecting an entry marks only that entry active through RefreshButtons.
 * The current language starts marked.
 */
using Common.Managers;
using Common.Managers.States;
using UnityEngine;

namespace States
{
    public class ChangeLanguageState : HomeDesignState<ChangeLanguageStateConnector>
    {
        public GameObject languagePrefab;
        public SystemLanguage[] enabledLanguages;
        public Sprite[] flags;
        private LanguageRepresentation[] languageRepresentations;

        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);

            connector.cancel.AddClickListener(Manager.Get<StateMachineManager>().PopState, true);

            connector.header.text = Manager.Get<TranslationsManager>().GetText("settings.language.header", "CHOOSE LANGUAGE");
            // flags must be at least as long as enabledLanguages, because entries and flags are
            // paired by index.
            languageRepresentations = new LanguageRepresentation[enabledLanguages.Length];
            for (int i = 0; i < enabledLanguages.Length; i++)
            {
                var languageObject = UnityEngine.Object.Instantiate(languagePrefab, connector.grid);
                languageRepresentations[i] = languageObject.GetComponent<LanguageRepresentation>();
                // A for loop shares one i across iterations, so each callback needs its own copy
                // to report the right index.
                int index = i;
                languageRepresentations[i].Init(enabledLanguages[i], flags[i], () => {
                    RefreshButtons(index);
                });
            }
            // Finds the position of the current language within enabledLanguages so its entry can
            // start marked.
            int defaultLanguageIndex = System.Array.FindIndex(enabledLanguages, (language) => { return language == Manager.Get<TranslationsManager>().currentLanguage; });
            languageRepresentations[defaultLanguageIndex].SetActive(true);
        }

        void RefreshButtons(int activeIndex)
        {
            // Every entry is set on each selection, so exactly the chosen index ends up active.
            for (int i = 0; i < languageRepresentations.Length; i++)
            {
                languageRepresentations[i].SetActive(i == activeIndex);
            }
        }
    }
}
