using System;

namespace TinyArmies.Inapp_Billing
{
    /// <summary>
    /// A shop offer of the day, shown like an in-app package.
    /// </summary>
    [Serializable]
    public class DailyOffer : IABItem
    {
    }
}
