/// <summary>
/// A class whose only method, DOKill, has an empty body and changes nothing.
/// </summary>
public class Sequences
{
    public void DOKill()
    {
    }
}
