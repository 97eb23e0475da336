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
/// ends a story at once and runs its callback.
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
}
