/*
 * Dialogue that loads a list of actions from an XML text resource under "Dialogues/", plays its
 * Show animation, runs each action's Logic coroutine in order, then plays Hide and kills itself.
 * Around each step, every action gets hooks for dialogue start, each step's start and completion,
 * and dialogue end. Static fields track the current dialogue and whether one is running, which
 * CanUseBooster reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

[RequireComponent(typeof(ContentAnimator))]
public class Dialogue : ILiveContent, IAnimated
{
	private ContentAnimator animator;

	private List<ActionInfo> actions;

	internal Canvas canvas;

	public List<DialogueHelper> helpers = new List<DialogueHelper>();

	public Image gradientTop;

	public Image gradientBottom;

	public bool startGradient;

	public bool allowBoosterUse;

	private static Dialogue currentDialogue;

	public static bool isDialogActive;

	public static Action onDialogStarted;

	public static Action onDialogFinish;

	/// <summary>
	/// True when no dialogue has been started yet or when none is running.
	/// </summary>
	public static bool CanUseBooster()
	{
		if (currentDialogue == null)
		{
			return true;
		}
		return !isDialogActive;
	}

	/// <summary>
	/// Emits the dialogue prefab set in DialogueManager, loads the named actions and starts showing
	/// them. An unknown name gives an empty list, so only Show and Hide play.
	/// </summary>
	public static void StartDialogue(string name)
	{
		currentDialogue = Content.Emit(Manager.Get<DialogueManager>().dialogue);
		currentDialogue.InitDialogue(name, GameCamera.camera);
		currentDialogue.Show();
	}

	private void InitDialogue(string name, Camera camera)
	{
		actions = GetActionList(name);
		animator = GetComponent<ContentAnimator>();
		canvas = GetComponentInChildren<Canvas>();
		canvas.worldCamera = camera;
		// The canvas starts hidden; this class does not activate it again.
		canvas.gameObject.SetActive(value: false);
		actions.ForEach(delegate(ActionInfo x)
		{
			x.dialogue = this;
			x.OnDialogueCreated();
		});
	}

	private void Show()
	{
		currentDialogue = this;
		StartCoroutine(Showing());
	}

	private IEnumerator Showing()
	{
		if (onDialogStarted != null)
		{
			onDialogStarted();
		}
		isDialogActive = true;
		yield return animator.PlayAndWait("Show");
		// The dialogue reference is set again on each action before the steps start.
		actions.ForEach(delegate(ActionInfo x)
		{
			x.dialogue = this;
		});
		actions.ForEach(delegate(ActionInfo x)
		{
			x.OnDialogueStart();
		});
		if (startGradient)
		{
			ActionGradient.Show(this);
		}
		foreach (ActionInfo info in actions)
		{
			// Every action, not only the running one, receives OnActionStart and OnActionComplete
			// for the current step.
			actions.ForEach(delegate(ActionInfo x)
			{
				x.OnActionStart(info);
			});
			yield return StartCoroutine(info.Logic());
			actions.ForEach(delegate(ActionInfo x)
			{
				x.OnActionComplete(info);
			});
		}
		actions.ForEach(delegate(ActionInfo x)
		{
			x.OnDialogueComplete();
		});
		// Clearing the list stops OnKill from sending OnDialogueComplete a second time.
		actions = null;
		yield return animator.PlayAndWait("Hide");
		// Touch is only re-enabled while a session exists.
		if (SessionInfo.current != null)
		{
			SessionInfo.current.rule.enableTouch = true;
		}
		if (onDialogFinish != null)
		{
			onDialogFinish();
			isDialogActive = false;
		}
		isDialogActive = false;
		Kill();
	}

	/// <summary>
	/// Stopping coroutines first means the remaining steps and the Hide animation never run. OnKill
	/// still sends OnDialogueComplete while the action list is set, and isDialogActive is not reset
	/// here.
	/// </summary>
	public static void ForceKill()
	{
		if (currentDialogue)
		{
			currentDialogue.StopAllCoroutines();
			currentDialogue.Kill();
		}
	}

	public IEnumerator GetAnimationNames()
	{
		yield return "Show";
		yield return "Hide";
	}

	public override void OnKill()
	{
		base.OnKill();
		if (actions != null)
		{
			actions.ForEach(delegate(ActionInfo x)
			{
				x.OnDialogueComplete();
			});
		}
		helpers.RemoveAll((DialogueHelper a) => a == null);
		helpers.ForEach(delegate(DialogueHelper a)
		{
			DestroyUtil.DestroyIfNotNull(a);
		});
	}

	public static List<ActionInfo> GetActionList(string name)
	{
		// A missing resource, or one that is not a TextAsset, gives an empty list instead of an
		// error.
		TextAsset textAsset = Resources.Load("Dialogues/" + name) as TextAsset;
		if (textAsset == null)
		{
			return new List<ActionInfo>();
		}
		return CreateActionList(textAsset.text);
	}

	/// <summary>
	/// Reads the root's child elements in document order. Elements for which ActionInfo.Parse
	/// returns null are left out.
	/// </summary>
	public static List<ActionInfo> CreateActionList(string text)
	{
		List<ActionInfo> actions = new List<ActionInfo>();
		foreach (XElement element in XDocument.Parse(text).Root.Elements())
		{
			ActionInfo parsedActionInfo = ActionInfo.Parse(element);
			if (parsedActionInfo != null)
			{
				actions.Add(parsedActionInfo);
			}
		}
		return actions;
	}
}
