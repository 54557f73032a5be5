namespace Infrastructure.Repositories
{
    /// <summary>
    /// Handed to InventarioService; none of its members is called yet.
    /// </summary>
    public class AccessService
    {
    }
}
