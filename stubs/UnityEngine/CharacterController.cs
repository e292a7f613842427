// Stand-in for Unity's CharacterController: Move shifts the object by the motion given; nothing
// collides.
namespace UnityEngine
{
	public class CharacterController : Collider
	{
		public void Move(Vector3 motion)
		{
			transform.position = transform.position + motion;
		}
	}
}
