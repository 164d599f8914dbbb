// Prilerel.Names: imported by the game (AskDaisyScreenStart) but nothing of it is used, so it holds nothing.
namespace Prilerel.Names {
}
