// Namespaces of the project's own libraries that scripts import while using nothing from them.
namespace ObmelorCommon { }
namespace ObmelorConstants { }
namespace ObmelorMemory { }
namespace PlayerManagerEnums { }
namespace ConnectionManagerEnums { }
namespace InventoryManagerEnums { }
namespace ServerResponses { }
namespace Stores { }
namespace WKAdditionalTypes { }
namespace QualitySettingsUtils { }
namespace Obmelor.UI { }
namespace Obmelor.Download { }
namespace Valteren.Util { }
namespace Valteren.Popups { }
namespace GalnorioLib.UI { }
namespace Assets.Scripts.UI.Extensions { }
namespace Hangar { }
