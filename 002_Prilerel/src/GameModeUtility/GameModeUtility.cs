// Prilerel.GameModeUtility: imported by the game (DoorFrame) but nothing of it is used, so it holds nothing.
namespace Prilerel.GameModeUtility {
}
