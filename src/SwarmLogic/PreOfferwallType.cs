namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// A task the pre-offerwall lists (share, push, Facebook, offerwalls).
    /// </summary>
    public enum PreOfferwallType
    {
        NativeShareEverywhere,
        ActivatePush,
        FacebookConnect,
        FacebookLike,
        FacebookShare,
        WhatsappShare,
        NativeShare,
        OfferwallFyber,
        OfferwallTapjoy
    }
}
