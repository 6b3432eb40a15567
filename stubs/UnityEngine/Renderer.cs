// Stand-in for UnityEngine's Renderer and SkinnedMeshRenderer (the engine is not rebuilt): nothing is drawn,
// and the game only looks the component up.
namespace UnityEngine
{
	public class Renderer : Component
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}
}
