// Namespaces of the maker's libraries that the game's files name in `using` lines without using a
// type of them.
namespace IXTADOR.Core.Puzzle { }
namespace IXTADOR.Core.Events { }
namespace IXTADOR.Core.Video { }
namespace IXTADOR.Core.Diagnostics { }
namespace IXTADOR.Core.Character { }
namespace IXTADOR.Core.Achievements { }
namespace IXTADOR.SceneColliders { }
namespace Excite { }
