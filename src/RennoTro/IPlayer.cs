namespace RennoTro
{
    /// <summary>
    /// A footballer on the pitch.
    /// </summary>
    public interface IPlayer : IEntity
    {
    }
}
