// Stand-in for two third-party libraries the game imports but does not call (Mgl in mystery.cs,
// UltimatePinballAPI in franklinMode.cs): a namespace exists for the compiler only if it declares a type.
namespace Mgl { internal class Placeholder { } }
namespace UltimatePinballAPI { internal class Placeholder { } }
