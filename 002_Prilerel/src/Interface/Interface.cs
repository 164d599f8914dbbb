// Prilerel.Interface: imported by the game (BasicMinerTool) but nothing of it is used, so it holds nothing.
namespace Prilerel.Interface {
}
