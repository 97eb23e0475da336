/*
 * Holds references to a dialogue, a speech bubble and characters; Init does nothing.
 */
using Common.Managers;
using UnityEngine;
using DialogueEngine;

public class DialogueManager : Manager
{
    public Dialogue dialogue;

    public SpeechBubble speechBubble;

    public Character[] characters;

    public override void Init()
    {
    }
}
