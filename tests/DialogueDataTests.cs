using System.Collections.Generic;
using System.IO;
using DialogueEngine;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A dialogue file is a graph of action nodes; the traverser performs the start node and follows
/// the edge each action picks until a leaf. This one: node 0 offers "A,B,C" with two edges, A to
/// node 1 (done at once), B to node 2 (a 1 s delay); both lead to the leaf 3.
/// </summary>
public class DialogueDataTests
{
	Transform choices;
	bool finished;

	DialogueKeeper StartDialogue(List<ActionNode> nodes = null)
	{
		CommonScene.Reset();
		var file = new DialogueKeeper
		{
			graph = new Graph
			{
				startNode = 0,
				nodes = nodes ?? new List<ActionNode>
				{
					Node(0, new ChoiceAction { choices = "A,B,C" }, 1, 2),
					Node(1, new DialogueEngine.Action(), 3),
					Node(2, new DelayAction { delay = 1f }, 3),
					Node(3, new DialogueEngine.Action()),
				}
			}
		};
		// Saved and loaded as the game loads dialogue files (each action keeps its own type).
		string path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Dialogues", "Files", "test-dialogue.json");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonConvert.SerializeObject(file, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All }));
		DialogueKeeper dialogue = DialogueKeeper.LoadDialogFiles("test-dialogue");
		File.Delete(path);

		// The canvas's choice list clones a button with a label for each option.
		var canvas = new GameObject("DialogueCanvas").AddComponent<DialogueCanvas>();
		canvas.simpleChoice = canvas.gameObject.AddComponent<SimpleChoiceDialogue>();
		canvas.simpleChoice.choicePrefab = new GameObject("Choice");
		canvas.simpleChoice.choicePrefab.AddComponent<Button>();
		canvas.simpleChoice.choicePrefab.AddComponent<TextMeshProUGUI>();
		choices = canvas.simpleChoice.choicesParent = new GameObject("Choices").transform;

		dialogue.Init(canvas);
		var traverser = new DialogTraverser();
		traverser.Init(dialogue, () => finished = true, new Dictionary<string, Character>(), "test");
		traverser.StartDialog();
		return dialogue;
	}

	static ActionNode Node(int index, DialogueEngine.Action action, params int[] edges)
	{
		return new ActionNode { nodeIndex = index, action = action, edges = edges };
	}

	void Click(int option)
	{
		choices.GetChild(option).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void TheChosenEdgeIsFollowedOnceUntilTheLeafEndsTheDialogue()
	{
		DialogueKeeper dialogue = StartDialogue();
		Assert.Equal(3, choices.childCount);
		Assert.Equal("B", choices.GetChild(1).GetComponent<TextMeshProUGUI>().text);

		Click(1);
		Click(0); // a second click on the same choice list is ignored
		EngineHost.Run(0.5f);
		Assert.Equal(2, dialogue.currentNode.nodeIndex);
		Assert.False(finished);
		Assert.Equal(0, choices.childCount);

		EngineHost.Run(1f);
		Assert.Equal(3, dialogue.currentNode.nodeIndex);
		Assert.True(finished);
	}

	[Fact]
	public void AChoiceWithNoEdgeOfItsOwnTakesTheFirstEdge()
	{
		DialogueKeeper dialogue = StartDialogue();
		Click(2);
		EngineHost.Run(0.1f);
		// Through node 1, done at once, not node 2's delay.
		Assert.True(finished);
		Assert.Equal(3, dialogue.currentNode.nodeIndex);
	}

	[Fact]
	public void AChoiceTheGraphLeadsBackToTakesANewClick()
	{
		// Node 0 offers "Again,End": Again leads back to node 0 through node 1, End to the leaf 2.
		DialogueKeeper dialogue = StartDialogue(new List<ActionNode>
		{
			Node(0, new ChoiceAction { choices = "Again,End" }, 1, 2),
			Node(1, new DialogueEngine.Action(), 0),
			Node(2, new DialogueEngine.Action()),
		});
		Click(0);
		EngineHost.Run(0.1f);
		Assert.Equal(0, dialogue.currentNode.nodeIndex);
		Click(1);
		EngineHost.Run(0.1f);
		Assert.True(finished);
		Assert.Equal(2, dialogue.currentNode.nodeIndex);
	}
}
