// Drawing namespaces that game files import but take no type from. Declaring them lets those using lines stand.
namespace Prilerel.Chunker.GPU {
}

namespace Prilerel.Chunker.MultiThreaded {
}

namespace Prilerel.Sky {
}

namespace Prilerel.Render {
}

namespace Prilerel.Shapes {
}

namespace Prilerel.Particle.Presets {
}

namespace Prilerel.Particles {
}

namespace Prilerel.Primitive.Environments {
}

namespace Prilerel.Primitive.Animated.Primitive {
}

namespace Prilerel.Content {
}

namespace Prilerel.Ui.Common.Screens {
}
