// Prilerel.Logic.Encounters: imported only by CaldeLix's LifeManager, which takes nothing from it, so it holds nothing.
namespace Prilerel.Logic.Encounters {
}
