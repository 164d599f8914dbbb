// Prilerel.Save: imported by the game (NewGameMenu); saving itself lives in Prilerel.IO, so the namespace holds
// nothing.
namespace Prilerel.Save {
}
