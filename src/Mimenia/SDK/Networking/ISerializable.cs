/*
 * Contract to write an object's state out as T and read it back.
 */
namespace Mimenia.SDK.Networking
{
	public interface ISerializable<T>
	{
		T Serialize();
		void Deserialize(T pData);
	}
}
