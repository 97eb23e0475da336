// Stand-in for the match-3 engine library's ContentSound (library not available): plays a content's
// named sound through AudioAssistant (sound is not simulated).
using UnityEngine;

namespace Yurowm.GameCore
{
    public class ContentSound : MonoBehaviour
    {
        public void Play(string clip)
        {
            AudioAssistant.Shot(clip);
        }
    }
}
