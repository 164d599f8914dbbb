// Prilerel.Manager: imported by the game (Rifle) but nothing of it is used, so it holds nothing.
namespace Prilerel.Manager {
}
