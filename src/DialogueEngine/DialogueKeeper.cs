/*
 * Holds one dialogue loaded from JSON: its name, its graph, the canvas and the current position.
 * LoadDialogFiles deserializes it with full type names, so each node's action comes back as its
 * concrete Action subclass. Init then builds the graph's index map and stores the canvas. The
 * current node is set lazily to the graph's start node, and SetNext moves it along an edge chosen
 * by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using System.Runtime.InteropServices.ComTypes;

namespace DialogueEngine
{
    public class DialogueKeeper {
        public string dialogName;
        public Graph graph;
        /// <summary>
        /// Json.NET skips NonSerialized fields, so a freshly loaded dialogue has no current node
        /// and the getter below supplies the start node.
        /// </summary>
        [NonSerialized]
        public ActionNode _currentNode;
        public string startingBackground = "blur";
        public DialogueCanvas dialogCanvas;

        public ActionNode currentNode {
            get {
                // If graph.Init has not run yet, GetStartAction returns null and this stays null,
                // so the next read tries again.
                if (_currentNode == null) {
                    _currentNode = graph.GetStartAction();
                }
                return _currentNode;
            }
            set {
                _currentNode = value;
            }
        }

        public void Init(DialogueCanvas dialogCanvas)
        {
            graph.Init();
            this.dialogCanvas = dialogCanvas;
        }

        public int[] GetPossibilites() {
            // The getter has already filled in the start node, so this branch is reached only when
            // that lookup returned null.
            if(currentNode == null) {
                return new int[] { graph.startNode };
            } else if (currentNode.IsLeaf()) {
                return null;
            } else {
                return currentNode.GetEdges();
            }
        }

        public bool SetNext(int choice) {
            int[] indexes = GetPossibilites();
            if (indexes == null) {
                return false;
            }
            // Any choice at or past the edge count falls back to edge 0. For example, edges {4, 7}
            // with choice 5 go to node 4. A negative choice is not remapped and throws
            // IndexOutOfRangeException.
            if(choice >= indexes.Length)
            {
                choice = 0;
            }
            // An edge that names an index missing from the graph throws KeyNotFoundException
            // inside GetNode.
            currentNode = graph.GetNode(indexes[choice]);
            return true;
        }

        public HashSet<string> GetCharactersNeeded()
        {
            var result = new HashSet<string>();
            foreach(var n in graph.nodes)
            {
                var who = n.action.GetCharacterNeeded();
                if (!string.IsNullOrEmpty(who))
                {
                    result.Add(who);
                }
            }
            return result;
        }

        public static DialogueKeeper LoadDialogFiles(string dialogName)
        {
            // A missing asset returns null instead of throwing, so callers must check the result.
            TextAsset file = Resources.Load<TextAsset>("Dialogues/Files/" + dialogName);
            if (file == null)
            {
                return null;
            }
            Debug.LogError(DialogueObject.GetPath(dialogName));
            // TypeNameHandling.All reads the stored type names, so each Action field is rebuilt as
            // its concrete subclass.
            var data = JsonConvert.DeserializeObject<DialogueKeeper>(file.text, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All });
            data.dialogName = dialogName;
            return data;
        }

        public List<string> GetTranslationKeys(string name)
        {
            return null;
        }

        public bool IsValid()
        {
            return graph.nodes != null && graph.nodes.Count > 0;
        }

        public bool ContainsActionType<T>() where T : Action
        {
            foreach (var n in graph.nodes)
            {
                // This is an exact type match, so a subclass of T does not count.
                if (n.action.GetType().Equals(typeof(T)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
