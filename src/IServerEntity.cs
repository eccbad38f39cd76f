/// <summary>
/// Something in the world that the server keeps track of, such as a dropped gun.
/// </summary>
public interface IServerEntity
{
}
