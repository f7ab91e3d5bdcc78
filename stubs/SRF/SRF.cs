// Stand-in for SRF (SRDebugger's framework): only the namespace is imported by the game.
namespace SRF { internal static class Namespace { } }
