/*
 * Advances this entity's tick counter toward the whole part of EntityTimeFluid and applies each
 * tick's events in turn, or jumps in one batch when more than 20 ticks behind.
 */
using uLink;

public class NetworkEntityManagerEventsOnly : NetworkEntityManagerBase
{
    protected override void NetworkStart()
    {
        base.NetworkStart();
        TickLocally = true;
        EntityTimeFluid = EntityTime;
    }



    public override void Tick()
    {
        EntityTime++;

        ApplyEvents(EntityTime, EEventExecutionSource.StandardTickProxy);
    }

    public override void NetworkUpdate(double amount)
    {
        // A negative EntityTime stops all catch-up.
        if (EntityTime < 0) return;

        int ideal = (int)EntityTimeFluid;

        // Example: EntityTime 100 and fluid 125.7 give ideal 125, a gap of 25 > 20, so the time is
        // skipped forward.
        if (ideal - EntityTime > 20)
        {
            SkipForwardTime(ideal);
        }
        else
        {
            while (ideal > EntityTime)
            {
                Tick();
            }
        }
    }


    private void SkipForwardTime(int toTime)
    {
        ApplyAllToTime(EntityTime, toTime, EEventExecutionSource.StandardTickProxy);
        EntityTime = toTime;
    }





}
