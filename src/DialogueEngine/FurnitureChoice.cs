/*
 * An Action subtype that only carries a furniture name and adds no behaviour of its own.
 */
using System;

namespace DialogueEngine
{
    public class FurnitureChoice : Action
    {
        public string furnitureName;
    }
}
