/// <summary>An object the camera can be sent to by its textured part.</summary>
public interface ITexturedObject
{
}
