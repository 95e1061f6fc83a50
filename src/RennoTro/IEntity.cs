using UnityEngine;

namespace RennoTro
{
    /// <summary>
    /// Anything on the pitch that has a place, a facing and a velocity; a motion plan starts
    /// from these.
    /// </summary>
    public interface IEntity
    {
        Vector3 GetPosition();
        Vector3 GetFacing();
        Vector3 GetVelocity();
    }
}
