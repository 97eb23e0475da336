/*
 * Carries the texts, purchase count, live-op counts and confirm and cancel callbacks that
 * ShowDontGiveUp hands to DontGiveUpState.
 */
using System;
using System.Collections.Generic;

using Common.Managers.States;

public class DontGiveUpStateStartParameter : StartParameter
{
    public string headerText;
    public string buttonText;

    public int timesBought;

    public Dictionary<string, int> possiveLiveOps;

    public Action<bool> onAnimationFinish;
    public Action onCancel;
}
