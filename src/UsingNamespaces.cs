// Namespaces that files name in `using` lines but use nothing from.
namespace TdsCommons { }
namespace XmlExtension { }
namespace Utilz { }
namespace Act { }
namespace Extensions { }
namespace talsaVioStrykerEngine.Persistence { }
namespace Assets.SocialManager.Scripts.Managers { }
namespace Assets.Scripts.__GUI.__Windows.WinSkirmishEditor { }
