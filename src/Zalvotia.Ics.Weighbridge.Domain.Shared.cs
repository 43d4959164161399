using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Weighbridge
{
    public class WeighbridgeDomainSharedModule : AbpModule
    {
    }
}

namespace Zalvotia.Ics.Weighbridge.Localization
{
    /// <summary>
    /// The localization resource that the permission and feature display names are keyed in.
    /// </summary>
    public class WeighbridgeResource
    {
    }
}
