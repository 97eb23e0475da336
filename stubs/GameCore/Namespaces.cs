// Stand-in for the match-3 engine library's other namespaces (library not available): the scripts
// import these (GenericPopupConnector, InitialLoading, Minigame with "Utils = GameCore.Utils",
// LevelChooserConnector, MinigameManager, SmallGenerator) but use nothing from them.
namespace GameCore { }
namespace GameCore.Utils { }
namespace GameCore.ObjectSerialization { }
namespace Yurowm.Extensions { }
namespace Solsalor.Serialization { }
