/*
 * Names the states a conquer object passes through.
 */
namespace TinyArmies.ConquerObject
{
    public enum ConquerState { Open, Conquering, CoolDown }
}
