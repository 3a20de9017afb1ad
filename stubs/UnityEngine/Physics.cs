// Stand-in for the game engine's API (UnityEngine): the physics components the game's scripts
// look up. The game does its own collisions, so these hold nothing.
namespace UnityEngine
{
	public class Rigidbody : Component { }

	public class Collider : Component { }

	public class SphereCollider : Collider { }

	public class BoxCollider : Collider { }
}
