/*
 * Shows a configurable pop-up whose prefab, content, ribbon colour and optional header object come
 * from a GenericPopupParam. StartState stores the parameter before calling the base start, hands
 * the whole parameter to the connector, and wires the main button to run the caller's action and
 * then fire "Hide". When the animator enters "Hidden", the state pops itself and reports through
 * onAnimationFinish whether the main button closed it. The ribbon colour is either an explicit
 * override or one of two colours set in the inspector, chosen by the enum.
 */
using System;
using Common.Managers;
using Common.Managers.States;
using States;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class GenericPopup : HomeDesignState<GenericPopupConnector>
{
    GenericPopupParam startParam;
    /// <summary>
    /// Reset to false at each start; only the main button sets it to true.
    /// </summary>
    bool buttonClicked = false;
    public Color ribbonRed;
    public Color ribbonPink;

    public override void StartState(StartParameter startParameter)
    {
        // Assigned before base.StartState, so that GetPathToPrefab, which returns "" while
        // startParam is null, sees the parameter.
        startParam = startParameter as GenericPopupParam;
        base.StartState(startParameter);
        buttonClicked = false;
        connector.Init(startParam);
        connector.mainButton.AddClickListener(() =>
        {
            buttonClicked = true;
            if (startParam.action != null)
                startParam.action();
            Hide();
        });

        connector.GetComponent<Animator>().SetTrigger("Show");

        connector.gameObject.AddStateMachineObserableEnter(state =>
        {
            AnimatorBehavior(state.StateInfo);
        });

        // Moves the connector to last place among its siblings, so it is drawn above them in the
        // UI.
        connector.transform.SetAsLastSibling();

        connector.ribbon.color = GetRibbonColor(startParam.ribbonColor, startParam.overiddeColor);

        // The header object is placed under the ribbon and its local scale is reset to one after
        // parenting.
        if (startParam.popupHeader != null)
            Instantiate(startParam.popupHeader, connector.ribbon.transform).transform.localScale = Vector3.one;

    }

    /// <summary>
    /// The explicit colour wins only when it is non-null and its HasValue() extension returns true.
    /// Otherwise the enum picks the colour, and any value other than Pink or Red gives white.
    /// </summary>
    public Color GetRibbonColor(RibbonColor ribbonColor, Color? color)
    {
        if (color.HasValue && color.Value.HasValue())
            return color.Value;

        switch (ribbonColor)
        {
            case RibbonColor.Pink: return ribbonPink;
            case RibbonColor.Red: return ribbonRed;
            default: return Color.white;
        }
    }

    protected override string GetPathToPrefab()
    {
        if (startParam == null)
            return "";
        // popupType is an index into prefabsPaths, so it must be within that collection's range.
        return prefabsPaths[startParam.popupType];
    }

    void AnimatorBehavior(AnimatorStateInfo info)
    {
        if (info.IsName("Hidden"))
        {
            Manager.Get<StateMachineManager>().PopState();
            if (startParam.onAnimationFinish != null)
                startParam.onAnimationFinish(buttonClicked);
        }
    }

    public void Hide()
    {
        connector.GetComponent<Animator>().SetTrigger("Hide");
    }
    public enum RibbonColor
    {
        Pink,
        Red
    }
    /// <summary>
    /// Holds everything for one showing; the constructor's defaults give prefab 0, a pink ribbon
    /// and no override colour or header object.
    /// </summary>
    public class GenericPopupParam : StartParameter
    {
        public string headerText;
        public string buttonText;
        public GameObject content;
        public Action action;
        public Action<bool> onAnimationFinish;
        public Action onCancel;
        public int popupType;
        public RibbonColor ribbonColor;
        public Color? overiddeColor;
        public GameObject popupHeader;
        public GenericPopupParam(string headerText, string buttonText, GameObject content,
                                 Action action = null, Action<bool> onAnimationFinish = null, Action onCancel = null, int popupType = 0, RibbonColor color = RibbonColor.Pink, Color? overiddeColor = null, GameObject popupHeader = null)
        {
            this.headerText = headerText;
            this.buttonText = buttonText;
            this.content = content;
            this.action = action;
            this.onAnimationFinish = onAnimationFinish;
            this.onCancel = onCancel;
            this.popupType = popupType;
            this.ribbonColor = color;
            this.overiddeColor = overiddeColor;
            this.popupHeader = popupHeader;

        }
    }
}
