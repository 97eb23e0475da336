/*
 * Builds one button per option by cloning a template under a parent transform. Each button reports
 * its option's index and then destroys every spawned option.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DialogueEngine
{
    public class SimpleChoiceDialogue : MonoBehaviour
    {
        public GameObject choicePrefab;
        public Transform choicesParent;

        public void PrepareChoices(List<string> options, System.Action<int> onClick)
        {
            SpawnChoices(options, onClick);
        }

        void SpawnChoices(List<string> choices, System.Action<int> onClick)
        {
            // The template is switched on only while cloning, so each clone starts active, and
            // switched off again so the template itself stays hidden.
            choicePrefab.SetActive(true);

            var index = 0;
            foreach (var choice in choices)
            {
                var obj = Instantiate(choicePrefab);
                obj.transform.SetParent(choicesParent);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = obj.transform.localPosition.WithZ(0);
                var text = obj.GetComponentInChildren<TextMeshProUGUI>();
                var btn = obj.GetComponentInChildren<Button>();
                // A fresh copy per iteration gives each lambda its own index; capturing index
                // directly would give every button the final count. For example, the third option
                // reports 2.
                var value = index;
                text?.SetText(choice);
                // The clear runs after the callback and removes every child of the parent,
                // including the other options from the same batch.
                btn.AddClickListener(() => { onClick.Invoke(value); ClearChoices(); }, true);
                index++;
            }
            choicePrefab.SetActive(false);
        }

        void ClearChoices()
        {
            choicesParent.DestroyAllChildren();
        }
    }
}
