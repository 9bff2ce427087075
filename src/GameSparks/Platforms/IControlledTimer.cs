/*
 * Timer contract whose owner advances it by passing a tick count to Update.
 */
namespace GameSparks.Platforms
{
    public interface IControlledTimer : IGameSparksTimer
    {
        void Update(long ticks);
    }
}
