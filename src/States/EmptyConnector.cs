/*
 * A UI connector with no fields whose Init does nothing.
 */
using UnityEngine;
using Common.Managers.States.UI;

namespace States {

public class EmptyConnector : UIConnector {

    public void Init()
    {
            
    }

}}
