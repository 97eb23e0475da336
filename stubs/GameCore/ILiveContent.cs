// Stand-in for the match-3 engine library's ILiveContent (library not available): the base of every
// content instance emitted from the content library, kept in a live list until it is killed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore
{
    public abstract class ILiveContent : MonoBehaviour
    {
        internal static readonly List<ILiveContent> live = new List<ILiveContent>();

        bool killed;

        public static List<T> GetAll<T>(Func<T, bool> filter = null) where T : class
        {
            live.RemoveAll(c => c == null);
            return live.OfType<T>().Where(c => filter == null || filter(c)).ToList();
        }

        public static bool Contains<T>(Func<T, bool> filter) where T : class
        {
            return GetAll(filter).Count > 0;
        }

        /// <summary>Called once when the content is placed.</summary>
        public virtual void Initialize() { }

        /// <summary>Called once when the content is killed, before its object is destroyed.</summary>
        public virtual void OnKill() { }

        public void Kill()
        {
            if (killed) return;
            killed = true;
            live.Remove(this);
            // A killed content leaves its slot at once (its object goes at the end of the frame).
            var content = this as ISlotContent;
            if (content != null && content.slot != null) content.slot.Unlink(content);
            OnKill();
            Destroy(gameObject);
        }
    }
}
