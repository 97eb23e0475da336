// Namespaces the scripts name in usings (FeedbackManager, InitialLoading, WatchAd, the shops and
// settings, the booster screens, EventLobbyState) although none of the studio code they use
// lives in them.
namespace Common.Helpers { }
namespace Common.Utility { }
namespace Common.Managers.Configs { }
namespace Common.Managers.Analytics { }
namespace Common.Managers.Analytic { }
