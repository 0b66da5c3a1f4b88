// Namespaces that the scripts name in using directives alone; nothing in them is used.
namespace LORRONEXSocket { }
namespace UPJsonManaged { }
namespace UPJ.Internal.Json { }
namespace UPJ.Internal.Utils { }
namespace Mkey { }
namespace Assets.Scripts.Managers { }
