/*
 * A shelf variant that covers a 3x3 shape with nine layers and otherwise behaves like Shelf2x2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shelf3x3 : Shelf2x2 {
    public override int GetLayerCount() {
        return 9;
    }

    public override IEnumerator<Int2> Shape() {
        return BigObjectHelper.Shape3x3();
    }
}
