// Stand-in for plug-in namespaces that src only imports (NativeToolbox, I2 Localization, SmartLocalization, MasterAudio, DOTween, Wooga42 GSDK, GreenerGames, BasicUI, UnityServiceLocator); each holds one internal marker type, since a namespace without types does not reach the assembly
namespace NativeToolboxLib { internal class NamespaceMarker { } }
namespace NativeToolboxDemo { internal class NamespaceMarker { } }
namespace I2.Loc { internal class NamespaceMarker { } }
namespace SmartLocalization { internal class NamespaceMarker { } }
namespace DarkTonic.MasterAudio { internal class NamespaceMarker { } }
namespace DG.Tweening { internal class NamespaceMarker { } }
namespace Wooga42GSDK { internal class NamespaceMarker { } }
namespace GreenerGames { internal class NamespaceMarker { } }
namespace BasicUI.Components { internal class NamespaceMarker { } }
namespace BasicUI.Animation { internal class NamespaceMarker { } }
namespace UnityServiceLocator { internal class NamespaceMarker { } }
