// Stand-in for Unity's LayerMask: a set of layers as bits of an int.
namespace UnityEngine
{
	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}
	}
}
