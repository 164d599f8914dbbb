// Prilerel.PlayerHelper: imported by the game (ItemFixScreen) but nothing of it is used, so it holds nothing.
namespace Prilerel.PlayerHelper {
}
