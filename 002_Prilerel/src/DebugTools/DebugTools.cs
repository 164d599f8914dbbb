// DebugTools: the engine's debug drawing helpers, imported by the game (BasicMinerTool) but not used by it, so
// the namespace holds nothing.
namespace DebugTools {
}
