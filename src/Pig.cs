/*
 * A destroyable chip worth a reward of 1. Destroying records a live-ops stat, then plays its sound
 * and waits on its animation. Only the sprite set number is written to and read from XML.
 */
using UnityEngine;
using Yurowm.GameCore;
using System.Xml.Linq;
using System.Collections;

public class Pig : IChip, IDestroyable, INeedToBeSetup {
    public int destroyReward { get { return 1; } }

    public IEnumerator Destroying(bool isForced) {
        SessionInfo.current.AddPossibleLiveOps(StatName, 1);

        sound.Play("Destroying");
        yield return animator.PlayAndWait("Destroying");
    }

    public override void Serialize(XElement xContent) {
        xContent.Add(new XAttribute("sprite", graphicSet));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent) {
        // int.Parse fails when the sprite attribute is missing or not numeric.
        slotContent["sprite"].Int = int.Parse(xContent.Attribute("sprite").Value);
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info) {
        graphicSet = info["sprite"].Int;
    }

    public void OnSetup(Slot info) {}
}
