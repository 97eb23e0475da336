using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.Managers;
using States;
using UnityEngine.UI;
using Yurowm.GameCore;
using Xunit;

/// <summary>
/// Scripted dialogues (Dialogue, ActionInfo) read from Resources/Dialogues/&lt;name&gt;: a level's
/// tutorial runs with its session, step after step, each waiting for what it waits for; a dialogue
/// runs its steps to the end and calls back; every shipped file is read whole and together they use
/// every step class; the gradients fade in and out also when only the bottom one is there.
/// </summary>
public class DialogueTests : StartedGame
{
	[Fact]
	public void ALevelsTutorialRunsWithItsSessionStepAfterStep()
	{
		// Level 10 from the room, as a player who has won the levels before it.
		CommonScene.ThroughTheTutorialIntoTheRoom(scene);
		Manager.Get<MinigameManager>().currentData.currentLevel = 10;
		Program.Click(scene, "minigameBtn");

		// Only the swap the hand shows can be made until it is made.
		Assert.True(CommonScene.RunUntil(() => Slot.interactive != null && Slot.interactive.Count == 2), "the board was not limited");
		Assert.Equal("Level 10", SessionInfo.current.design.name);
		Assert.True(Dialogue.isDialogActive);
		Assert.Contains(ILiveContent.GetAll<DialogueHelper>(), helper => helper.transform.childCount == 0 || helper.transform.GetChild(0).gameObject.activeSelf);
		Program.Run(1f);
		Assert.True(Slot.all[new Int2(2, 2)].chip is not SimpleBomb);
		Program.Swap(2, 3, "right");

		// Then a bomb is added, and only it and its neighbour take the player's move.
		Assert.True(CommonScene.RunUntil(() => Slot.all[new Int2(2, 2)].chip is SimpleBomb), "no bomb was added");
		Assert.True(CommonScene.RunUntil(() => Slot.interactive.Contains(new Int2(2, 3)) && SessionInfo.current.rule.enableTouch), "the bomb's move was not offered");
		Assert.Equal(new[] { new Int2(2, 2), new Int2(2, 3) }, Slot.interactive);
		Program.Swap(2, 2, "down");

		// Then only the glove's button takes a tap, and the glove used on a slot ends the tutorial.
		Assert.True(CommonScene.RunUntil(() => Slot.interactive == null && SessionInfo.current.rule.enableTouch), "the booster was not offered");
		Program.Run(1f);
		int gloves = Manager.Get<BoosterManager>().GetBoosterCount("GloveBooster");
		Program.Click(scene, "boosterButton(Clone)");
		Program.Tap(0, 0);
		Assert.True(CommonScene.RunUntil(() => !Dialogue.isDialogActive), "the tutorial did not end");
		Assert.Equal(gloves - 1, Manager.Get<BoosterManager>().GetBoosterCount("GloveBooster"));
		Assert.Equal(18, SessionInfo.current.GetMovesCount());
	}

	[Fact]
	public void TheHomeScreensEventIntroductionRunsToItsEndAndCallsBack()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		bool finished = false;
		Dialogue.onDialogFinish = () => finished = true;
		Dialogue.StartDialogue("Christmas_introduction");
		Assert.True(Dialogue.isDialogActive);
		Program.Run(1f);
		Assert.False(finished);
		Assert.True(CommonScene.RunUntil(() => finished), "the dialogue did not end");
		Assert.False(Dialogue.isDialogActive);
		Assert.Empty(ILiveContent.GetAll<Dialogue>());
	}

	[Fact]
	public void EveryStepOfTheShippedDialoguesIsReadAndTogetherTheyUseEveryStepClass()
	{
		var used = new HashSet<Type>();
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Dialogues"), "*.xml"))
		{
			List<ActionInfo> actions = Dialogue.GetActionList(Path.GetFileNameWithoutExtension(file));
			Assert.Equal(XDocument.Load(file).Root.Elements().Count(), actions.Count);
			used.UnionWith(actions.Select(action => action.GetType()));
		}
		Assert.Empty(typeof(ActionInfo).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(ActionInfo)) && !type.IsAbstract).Except(used));
	}

	[Fact]
	public void TheGradientsOfADialogueWithOnlyABottomOneFadeInAndOut()
	{
		var dialogue = new UnityEngine.GameObject("Dialogue").AddComponent<Dialogue>();
		dialogue.gradientBottom = new UnityEngine.GameObject("gradientBottom").AddComponent<Image>();
		ActionGradient.Show(dialogue);
		Program.Run(1f);
		Assert.Equal(.5f, dialogue.gradientBottom.color.a);
		new ActionGradient { dialogue = dialogue }.OnDialogueComplete();
		Program.Run(1f);
		Assert.Equal(0f, dialogue.gradientBottom.color.a);
	}
}
