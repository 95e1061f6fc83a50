namespace RennoTro
{
    /// <summary>
    /// A footballer: an entity with the limits of how fast it can turn and change speed.
    /// </summary>
    public interface IPlayer : IEntity
    {
        float GetMaxSpeedWhileTurning(float turningAngle);
        float GetMaxAcceleration(float speed);
        float GetMaxTurningAngularSpeed(float speed);
        float GetMaxDeacceleration(float speed);
    }
}
