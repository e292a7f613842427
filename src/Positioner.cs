/// <summary>A place for an animal inside a yard.</summary>
public class Positioner
{
}
