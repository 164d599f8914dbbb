// Namespaces of the world and avatar side that game files import but take no type from. Declaring them lets those
// using lines stand.
namespace Prilerel.World.HitDetection
{
}

namespace Prilerel.World.Physics
{
}

namespace Prilerel.World.Types
{
}

namespace Prilerel.GameObjects.Vehicles
{
}

namespace Prilerel.GameObjects.Cameras
{
}

namespace Prilerel.GameObjects.CompositeElements
{
}

namespace Prilerel.GameObjects.Hud
{
}

namespace Prilerel.GameObjects.Grid
{
}

namespace Prilerel.GameObjects.Blocks
{
}

namespace Prilerel.Physics
{
}

namespace Prilerel.BoundingVolume
{
}

namespace Prilerel.Mobiles
{
}

namespace Prilerel.WorldHelper
{
}

namespace Prilerel.VoxelData
{
}

namespace Prilerel.TerrainSystem.GenerationStrat
{
}
