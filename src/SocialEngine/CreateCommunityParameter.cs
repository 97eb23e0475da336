/*
 * Carries the callbacks for a successful community creation and for a failed web request.
 */
using Common.Utils;
using UnityEngine.Networking;
using System;

namespace SocialEngine
{
    public class CreateCommunityParameter : SocialContentParameter
    {
        public Action<Community> onCommunityCreated;
        public Action<UnityWebRequest> onErrorCommunityCreated;
    }
}
