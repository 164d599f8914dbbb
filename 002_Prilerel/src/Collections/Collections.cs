// Prilerel.Collections: imported by the game (GroundScan) but nothing of it is used, so it holds nothing.
namespace Prilerel.Collections {
}
