/*
 * OpenChestParam carries the chest data, its scene object and whether the chest was claimed
 * before. ChestPopup starts as a state and passes those three to its connector's Init. StartState
 * expects an OpenChestParam; any other parameter makes the as-cast yield null.
 */
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using Common.Utils;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    public class OpenChestParam : StartParameter
    {
        public Chest data;
        public ChestObject chestObject;
        public bool alreadyClaimed;

        public OpenChestParam(Chest data, ChestObject chestObject, bool alreadyClaimed)
        {
            this.data = data;
            this.chestObject = chestObject;
            this.alreadyClaimed = alreadyClaimed;
        }
    }

    public class ChestPopup : HomeDesignState<ChestPopupConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            var param = startParameter as OpenChestParam;
            connector.Init(param.data, param.chestObject, param.alreadyClaimed);
        }
    }
}
