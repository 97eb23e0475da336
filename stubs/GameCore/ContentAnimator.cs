// Stand-in for the match-3 engine library's ContentAnimator (library not available): remembers the
// named clip played; clips are not simulated, so a clip ends at once.
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore
{
    public class ContentAnimator : MonoBehaviour
    {
        public string lastPlayed;

        public void Play(string clip)
        {
            lastPlayed = clip;
        }

        public IEnumerator PlayAndWait(string clip)
        {
            Play(clip);
            yield return null;
        }
    }
}
