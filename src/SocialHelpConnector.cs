using Common.Managers.States;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scene's button and animator references for the UI state to use; there is no behaviour
/// here.
/// </summary>
public class SocialHelpConnector : UIConnector
{
    public Button button;
    public Animator animator;
}
