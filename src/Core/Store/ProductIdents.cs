namespace VALLALIN.Core.Store
{
    /// <summary>
    /// The products of the in-app store.
    /// </summary>
    public static class ProductIdents
    {
        public const string Credits_Pack = "credits_pack";
    }
}
