/*
 * An Action subtype that only carries a numbers string and adds no behaviour of its own.
 */
using System;

namespace DialogueEngine
{
    public class PhoneNumberChoice : Action
    {
        public string numbers;
    }
}
