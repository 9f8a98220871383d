namespace IS.BizTalk.Adapters.AD
{
    /// <summary>
    /// One pending change to a directory object, held in ADModifyObject.Modifications.
    /// </summary>
    public class Modification
    {
    }
}
