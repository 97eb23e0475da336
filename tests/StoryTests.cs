using System.Collections.Generic;
using System.Reflection;
using Common.Behaviours;
using DialogueEngine;
using States;
using UnityEngine;
using Xunit;

/// <summary>
/// A story dialogue (StoryManager, DialogueEngine) from the start: the home screen's skipTutorial
/// button starts "BigChoice", read from Resources/Dialogues/Files; speech waits for a click, the
/// choice, the big choice and the telephone follow the chosen edge, and the last node ends it. Skip
/// ends a story at once and runs its callback; a story started from its loaded file as another ends
/// runs on its own canvas, and its telephone shown again holds only the new contacts.
/// </summary>
public class StoryTests : StartedGame
{
	static bool StoryShown()
	{
		return UnityEngine.Object.FindObjectOfType<DialogueCanvas>() != null;
	}

	[Fact]
	public void TheHomeScreensStoryFollowsTheChosenEdgesToItsEnd()
	{
		DeveloperModeBehaviour.get.isDeveloper = true;
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		Program.Run(0.1f);
		Program.Click(scene, "skipTutorial");
		Program.Run(2f);
		Assert.Contains("Welcome to your new house!", Screen());
		Program.Click(scene, "mainButton");
		Assert.Contains("Shall we make it ours?", Screen());
		Program.Click(scene, "mainButton");
		Program.Click(scene, "choice(Clone)", 1);
		Assert.Contains("Pick a style for the living room.", Screen());
		Program.Click(scene, "mainButton");
		Program.Click(scene, "card", 2);
		// The card turns over once for its reward, then the second edge is taken.
		Program.Run(4f);
		Assert.Contains("count \"50\"", Screen());
		Assert.Contains("Classic it is!", Screen());
		// Each line is translated under its own node's key.
		var traverser = (DialogTraverser)typeof(StoryManager).GetField("traverser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StoryManager.instance);
		Assert.Equal(13, traverser.CurrentNodeIndex());

		Program.Click(scene, "mainButton");
		Program.Click(scene, "number(Clone)", 2);
		Program.Click(scene, "call");
		Assert.Contains("number(Clone) [button, not interactable]", Screen());
		Program.Run(2f);
		Assert.Contains("I'll bring the tools.", Screen());
		Program.Click(scene, "mainButton");
		Assert.False(StoryShown(), "the story did not end");
	}

	[Fact]
	public void SkipEndsAStoryAndRunsItsCallbackAsAMissingStoryDoesAtOnce()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		bool missingFinished = false;
		StoryManager.instance.StartDialog("no such story", Camera.main, () => missingFinished = true);
		Assert.True(missingFinished);
		Assert.False(StoryShown());

		bool finished = false;
		StoryManager.instance.StartDialog("BigChoice", Camera.main, () => finished = true);
		Program.Run(1f);
		Program.Click(scene, "skipButton");
		Assert.True(finished);
		Assert.False(StoryShown());
	}

	[Fact]
	public void AStoryStartedFromItsFileAsAnotherEndsRunsOnItsOwnCanvas()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		// Skipping the first story starts the second, from its loaded file, within its canvas's half second.
		StoryManager.instance.StartDialog("BigChoice", Camera.main,
			() => StoryManager.instance.StartDialog(DialogueKeeper.LoadDialogFiles("BigChoiceTelephone"), Camera.main));
		Program.Run(1f);
		Program.Click(scene, "skipButton");
		Assert.Single(UnityEngine.Object.FindObjectsOfType<DialogueCanvas>());
		Assert.Contains("Who should help us move in?", Screen());
		Assert.True(UnityEngine.Object.FindObjectOfType<DialogueCanvas>().GetChar(Side.Left) != null, "the speaker is gone");
		Program.Click(scene, "mainButton");
		Assert.Equal(2, Screen().Split("number(Clone)").Length - 1);

		// Shown again with other contacts, the telephone holds only those.
		BigChoiceTelephone telephone = UnityEngine.Object.FindObjectOfType<DialogueCanvas>().telephone;
		int called = 0;
		telephone.Init(new List<BigChoiceChoice> { new BigChoiceChoice(0, "Bob", "", "0", "{}", "", () => called++) });
		Program.Run(0.1f);
		Assert.Equal(1, Screen().Split("number(Clone)").Length - 1);
		Assert.Single(telephone.createdNumbers);
		// Its call runs the new contact's choice alone.
		Program.Click(scene, "number(Clone)");
		Program.Click(scene, "call");
		Program.Run(2.5f);
		Assert.Equal(1, called);
		Assert.DoesNotContain("On my way!", Screen());
	}
}
