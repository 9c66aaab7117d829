// Namespaces that some files import with `using` but take nothing from; declared empty so the imports resolve.
namespace STRUCT {}
namespace CardSearch {}
namespace Gacha {}
namespace DeckData {}
namespace Param.GetCard {}
namespace Param.Unit {}
